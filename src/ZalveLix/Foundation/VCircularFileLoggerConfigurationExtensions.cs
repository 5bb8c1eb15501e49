/*
 * Provides a Serilog sink, registered through CircularFile, that appends formatted events to one
 * file. Once the file exceeds a size limit, the sink truncates it to zero and starts over. Writes
 * go through a buffered StreamWriter that a timer flushes on a pool thread, so one lock serializes
 * Emit, the timed flush and Dispose. Each line is tagged with the process id and a short
 * per-instance id, because the file is opened with shared read and write access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using Timer = System.Timers.Timer;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace ZalveLix.Foundation
{
    internal static class CircularFileLoggerConfigurationExtensions
    {
        /// <summary>
        /// A null flush interval falls back to 5 seconds, and maxFileSize defaults to 10,000,000
        /// bytes.
        /// </summary>
        public static LoggerConfiguration CircularFile(this LoggerSinkConfiguration sinkConfiguration, string path, long maxFileSize = 10000000L, int? flushToDiskIntervalSeconds = 5)
        {
            if (sinkConfiguration == null)
            {
                throw new ArgumentNullException("sinkConfiguration");
            }
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            return sinkConfiguration.Sink(new VCircularFileSink(path, maxFileSize, flushToDiskIntervalSeconds.GetValueOrDefault(5)));
        }
    }

    internal class VCircularFileSink : ILogEventSink, IDisposable
    {
        private readonly string _path;
        private readonly long _maxFileSize;
        private readonly int _processId;
        private readonly string _instanceId;
        private readonly FileStream _fileStream;
        private readonly StreamWriter _writer;
        private Timer _flushTimer;
        private readonly object _syncLock = new object();

        public VCircularFileSink(string path, long maxFileSize, int flushIntervalSeconds)
        {
            _path = path;
            _maxFileSize = maxFileSize;
            _processId = Environment.ProcessId;
            // The first 8 characters of a new Guid tell apart separate sinks within one process.
            _instanceId = Guid.NewGuid().ToString().Substring(0, 8);

            // 初始化文件流
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // OpenOrCreate keeps an existing file's contents, and Emit seeks to the end, so new
            // events are appended after them.
            _fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            _writer = new StreamWriter(_fileStream);

            // 启动定时刷新
            _flushTimer = new System.Timers.Timer(flushIntervalSeconds * 1000);
            _flushTimer.Elapsed += (s, e) => FlushSafe();
            _flushTimer.Start();
        }

        private void FlushSafe()
        {
            lock (_syncLock)
            {
                try
                {
                    _writer.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null) return;
            // Every failure inside is swallowed, so logging never throws into the caller, and the
            // failed event is lost.
            try
            {
                lock (_syncLock)
                {
                    _fileStream.Seek(0, SeekOrigin.End);

                    // Size is checked before writing, so the file can exceed the limit by one
                    // event before the next Emit truncates it.
                    if (_fileStream.Length > _maxFileSize)
                    {
                        try
                        {
                            _writer.Flush();
                            _fileStream.SetLength(0);
                            _fileStream.Seek(0, SeekOrigin.Begin);
                        }
                        catch
                        {
                            // If truncation fails, writing continues at the end of the existing
                            // file.
                            _fileStream.Seek(0, SeekOrigin.End);
                        }
                    }

                    var pidProp = new LogEventProperty("ProcessId", new ScalarValue(_processId));
                    var instProp = new LogEventProperty("InstanceId", new ScalarValue(_instanceId));
                    logEvent.AddPropertyIfAbsent(pidProp);
                    logEvent.AddPropertyIfAbsent(instProp);

                    // Renders one line per event, with the level as three uppercase letters such
                    // as INF, followed by exception text when present.
                    var formatter = new MessageTemplateTextFormatter(
                        "{Timestamp:yyyy-MM-dd HH:mm:ss} [P{ProcessId}|{InstanceId}] [{Level:u3}] {Message:lj}{NewLine}{Exception}");
                    formatter.Format(logEvent, _writer);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            // Stopping the timer first keeps a timed flush from touching the writer while it is
            // being disposed.
            _flushTimer?.Stop();
            _flushTimer?.Dispose();

            lock (_syncLock)
            {
                _writer?.Flush();
                _writer?.Dispose();
                _fileStream?.Dispose();
            }
        }
    }
}
