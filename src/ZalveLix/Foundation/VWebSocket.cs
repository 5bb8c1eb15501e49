/*
 * Wraps a WatsonWsClient for one server URL. The constructor creates the client with the given
 * headers, certificate check, keep-alive setting and event subscriptions. ConnectAsync starts the
 * client under a semaphore and waits until the connect or disconnect handler completes a
 * TaskCompletionSource, or until a timeout. Incoming text is parsed as JSON and routed by its
 * "type" string to handlers in a static registry shared by all instances, while binary data goes
 * to BinaryMessageHandler. The send methods return false rather than throwing, and Dispose
 * detaches handlers, gives the client a short time to stop, then disposes it.
 */
using System.Collections.Concurrent;
using System.Net.Security;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using WatsonWebsocket;

namespace ZalveLix.Foundation

{
    /// <summary>
    /// 封装WebSocket连接管理的组件，提供连接创建、断开和消息收发功能
    /// </summary>
    public sealed class VWebSocket : IDisposable
    {
        private readonly string _serverUrl;
        /// <summary>
        /// The headers are applied only when a client is created in InitializeClient.
        /// </summary>
        private readonly Dictionary<string, string>? _headers;
        private WatsonWsClient? _client;
        /// <summary>
        /// The flag is volatile because public members read it from any thread without taking the
        /// lock.
        /// </summary>
        private volatile bool _disposed;
        private readonly JsonSerializerOptions _jsonOptions;
        /// <summary>
        /// Lets only one connect or disconnect run at a time.
        /// </summary>
        private readonly SemaphoreSlim _connectionLock = new(1, 1);
        private readonly CancellationTokenSource _cancelTokenSource = new();
        /// <summary>
        /// A new source is created for each connect attempt and completed by OnClientConnected or
        /// OnClientDisconnected.
        /// </summary>
        private TaskCompletionSource<bool>? _connectionTcs;

        // 消息处理器
        private static readonly Dictionary<string, (Delegate Handler, Type DataType)> _messageHandlers = [];

        /// <summary>
        /// 连接超时时间(毫秒)
        /// </summary>
        public int ConnectionTimeoutMs { get; set; } = 5000;

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected => !_disposed && _client?.Connected == true;

        /// <summary>
        /// WebSocket服务器URL
        /// </summary>
        public string ServerUrl => _serverUrl;

        /// <summary>
        /// 二进制消息处理回调
        /// </summary>
        public Action<ArraySegment<byte>>? BinaryMessageHandler { get; set; }

        /// <summary>
        /// 连接状态变化事件
        /// </summary>
        public event EventHandler<(bool IsConnected, string Message)>? ConnectionStateChanged;

        /// <summary>
        /// 发生错误事件
        /// </summary>
        public event EventHandler<(Exception Exception, string Message)>? ErrorOccurred;

        /// <summary>
        /// 接收到消息事件
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs>? MessageReceived;

        /// <summary>
        /// 创建WebSocket组件实例
        /// </summary>
        /// <param name="serverUrl">WebSocket服务器URL</param>
        /// <param name="headers">可选的HTTP请求头</param>
        public VWebSocket(string serverUrl, Dictionary<string, string>? headers = null)
        {
            // A null URL throws at once. A malformed one only fails in InitializeClient, which
            // reports the error through ErrorOccurred.
            _serverUrl = serverUrl ?? throw new ArgumentNullException(nameof(serverUrl));
            _headers = headers;

            // 初始化JSON序列化选项
            _jsonOptions = new()
            {
                PropertyNameCaseInsensitive = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };

            // The client is created here. ConnectAsync creates it again only if this attempt left
            // it null.
            InitializeClient();
        }

        /// <summary>
        /// 注册特定类型的消息处理器
        /// </summary>
        public VWebSocket RegisterMessageHandler<T>(string messageType, Action<T> handler)
        {
            // An empty type or null handler is silently ignored, and the instance is returned
            // either way for chaining.
            if (!string.IsNullOrEmpty(messageType) && handler != null)
            {
                _messageHandlers[messageType] = (handler, typeof(T));
            }
            return this;
        }

        /// <summary>
        /// 异步连接到WebSocket服务器
        /// </summary>
        public async Task<bool> ConnectAsync(CancellationToken cancellationToken = default)
        {
            // This fast path skips the lock. The check is repeated inside the lock because another
            // caller may have connected while this one waited.
            if (_disposed || IsConnected)
            {
                return IsConnected;
            }

            await _connectionLock.WaitAsync(cancellationToken);

            try
            {
                if (IsConnected || _disposed)
                {
                    return IsConnected;
                }

                // 创建新的连接状态跟踪
                _connectionTcs = new TaskCompletionSource<bool>();

                // 确保客户端已初始化
                if (_client == null)
                {
                    InitializeClient();
                }

                // If initialization failed, the error has already gone to ErrorOccurred and the
                // attempt returns false.
                if (_client == null)
                {
                    return false;
                }

                // 连接到服务器
                await _client.StartAsync();

                // 等待连接状态变更或超时
                using var timeoutCts = new CancellationTokenSource(ConnectionTimeoutMs);
                // Linking the tokens lets either the caller's token or the timeout end the wait; a
                // cancelled delay only completes WhenAny and does not throw.
                using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(
                    timeoutCts.Token, cancellationToken);

                // 等待连接结果或超时
                await Task.WhenAny(_connectionTcs.Task, Task.Delay(ConnectionTimeoutMs, linkedCts.Token));

                // The completion source was created before StartAsync, so a connect event raised
                // during startup still counts. The attempt returns false if the timeout fired or
                // neither event arrived, e.g. no ServerConnected within the default 5000 ms.
                if (timeoutCts.IsCancellationRequested || !_connectionTcs.Task.IsCompleted)
                {
                    return false;
                }

                // 返回连接结果
                return await _connectionTcs.Task;
            }
            finally
            {
                // The lock is released on every path, including exceptions from StartAsync, which
                // propagate to the caller.
                _connectionLock.Release();
            }
        }

        /// <summary>
        /// 断开WebSocket连接
        /// </summary>
        public async Task<bool> DisconnectAsync()
        {
            // A disposed instance counts as already disconnected.
            if (_disposed)
            {
                return true;
            }

            await _connectionLock.WaitAsync();

            try
            {
                // The client is stopped only when connected, but it is kept so a later
                // ConnectAsync can start it again; the result is true in both cases.
                if (_client?.Connected == true)
                {
                    // 停止客户端 - 用户主动断开不重连
                    await _client.StopAsync();
                }

                return true;
            }
            finally
            {
                _connectionLock.Release();
            }
        }

        /// <summary>
        /// 异步发送文本消息
        /// </summary>
        public async Task<bool> SendAsync(string message)
        {
            // Returns false for blank text, a missing client or no connection; exceptions from the
            // send are also turned into false.
            if (_disposed || string.IsNullOrWhiteSpace(message) || _client == null || !IsConnected)
            {
                return false;
            }

            try
            {
                await _client.SendAsync(message, WebSocketMessageType.Text);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 异步发送二进制消息
        /// </summary>
        public async Task<bool> SendAsync(ReadOnlyMemory<byte> data)
        {
            if (_disposed || data.IsEmpty || _client == null || !IsConnected)
            {
                return false;
            }

            try
            {
                // The memory is copied into an array because the client send takes a byte array.
                await _client.SendAsync(data.ToArray(), WebSocketMessageType.Binary);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 异步从序列化对象发送消息
        /// </summary>
        public async Task<bool> SendObjectAsync<T>(T obj)
        {
            // Objects are serialized with camelCase names. A null object or a serialization
            // failure returns false instead of throwing.
            if (_disposed || obj == null)
            {
                return false;
            }

            try
            {
                string json = JsonSerializer.Serialize(obj, _jsonOptions);
                return await SendAsync(json);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 初始化WebSocket客户端
        /// </summary>
        private void InitializeClient()
        {
            try
            {
                // 清理之前的客户端（如果存在）
                if (_client != null)
                {
                    // The old client's handlers are removed before disposal so its late events
                    // cannot reach this instance; errors during that disposal are ignored.
                    UnsubscribeClientEvents(_client);
                    try { _client.Dispose(); } catch { }
                }

                // 创建新的客户端
                _client = new WatsonWsClient(new Uri(_serverUrl));

                // 在新版本WatsonWebsocket中，直接设置属性
                _client.EnableStatistics = false;

                // 配置更多连接选项
                _client.ConfigureOptions(options =>
                {
                    // 添加自定义HTTP头
                    if (_headers?.Count > 0)
                    {
                        foreach (var header in _headers)
                        {
                            // Each header is added to the opening handshake request.
                            options.SetRequestHeader(header.Key, header.Value);
                        }
                    }
                    // 禁用代理
                    options.Proxy = null;
                    // 配置其他高级选项
                    options.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                    // A null deflate setting means no per-message compression is negotiated. The
                    // callback above accepts a certificate only when there are no SSL policy
                    // errors.
                    options.DangerousDeflateOptions = null;
                    // 禁用NTLM/Kerberos认证
                    options.UseDefaultCredentials = false;
                    // 设置保活间隔
                    options.KeepAliveInterval = TimeSpan.FromSeconds(2);
                });

                // 注册事件处理
                _client.ServerConnected += OnClientConnected;
                // These three subscriptions are the ones UnsubscribeClientEvents removes, and they
                // must stay matched with it.
                _client.ServerDisconnected += OnClientDisconnected;
                _client.MessageReceived += OnClientMessageReceived;
            }
            catch (Exception ex)
            {
                // Errors are reported through the event instead of thrown. During the constructor
                // no subscriber can be attached yet, so such an error goes unseen there.
                ErrorOccurred?.Invoke(this, (ex, $"Error initializing WebSocket client: {ex.Message}"));
            }
        }

        /// <summary>
        /// 处理连接成功事件
        /// </summary>
        private void OnClientConnected(object? sender, EventArgs e)
        {
            // TrySetResult lets only the first connect or disconnect event decide an attempt's
            // result. The source is null before the first ConnectAsync.
            _connectionTcs?.TrySetResult(true);
            ConnectionStateChanged?.Invoke(this, (true, "Connected"));
        }

        /// <summary>
        /// 处理断开连接事件
        /// </summary>
        private void OnClientDisconnected(object? sender, EventArgs e)
        {
            // A disconnect that arrives while a connect is pending makes that ConnectAsync return
            // false.
            _connectionTcs?.TrySetResult(false);
            ConnectionStateChanged?.Invoke(this, (false, "Disconnected"));
        }

        /// <summary>
        /// 处理接收到的消息
        /// </summary>
        private void OnClientMessageReceived(object? sender, MessageReceivedEventArgs e)
        {
            // Every exception here goes to ErrorOccurred, including malformed JSON and errors
            // thrown by handlers.
            try
            {
                // 先触发通用消息事件
                MessageReceived?.Invoke(this, e);

                // 根据消息类型分发到特定处理器
                if (e.MessageType == WebSocketMessageType.Text)
                {
                    string message = Encoding.UTF8.GetString(e.Data);
                    // Text must parse as JSON, e.g. {"type":"getPhoneSize"} is routed to the
                    // handler registered for "getPhoneSize". A missing or non-string "type" is
                    // ignored.
                    using var doc = JsonDocument.Parse(message);

                    // 尝试识别消息类型
                    if (doc.RootElement.TryGetProperty("type", out var typeProperty) &&
                        typeProperty.ValueKind == JsonValueKind.String)
                    {
                        string? messageType = typeProperty.GetString();
                        if (_messageHandlers.TryGetValue(messageType!, out var handlerInfo) && handlerInfo.DataType != null)
                        {
                            // String handlers receive the raw message text, "type" field included.
                            // Other handlers get the whole message deserialized into their type,
                            // with case-insensitive names.
                            if (handlerInfo.DataType == typeof(string))
                            {
                                // DynamicInvoke wraps a handler's exception in
                                // TargetInvocationException, which the catch below reports.
                                handlerInfo.Handler.DynamicInvoke(message);
                            }
                            else
                            {
                                // 尝试反序列化为特定类型
                                var data = JsonSerializer.Deserialize(message, handlerInfo.DataType, _jsonOptions);
                                if (data != null)
                                {
                                    handlerInfo.Handler.DynamicInvoke(data);
                                }
                            }
                        }
                    }
                }
                else if (e.MessageType == WebSocketMessageType.Binary)
                {
                    // 处理二进制消息
                    BinaryMessageHandler?.Invoke(e.Data);
                }
            }
            catch (Exception ex)
            {
                // 避免事件处理异常影响到WebSocket通信
                ErrorOccurred?.Invoke(this, (ex, $"Error processing message: {ex.Message}"));
            }
        }

        /// <summary>
        /// 取消事件订阅
        /// </summary>
        private void UnsubscribeClientEvents(WatsonWsClient client)
        {
            // Detaches exactly the three handlers attached in InitializeClient.
            client.ServerConnected -= OnClientConnected;
            client.ServerDisconnected -= OnClientDisconnected;
            client.MessageReceived -= OnClientMessageReceived;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Only the first call does any work; later calls return at once.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            try
            {
                _cancelTokenSource.Cancel();

                if (_client != null)
                {
                    UnsubscribeClientEvents(_client);

                    if (_client.Connected)
                    {
                        // 尝试断开连接，但忽略任何异常
                        try
                        {
                            // The wait for a stop is capped at 500 ms, and any stop failure is
                            // ignored before the client is disposed.
                            _client.StopAsync().Wait(500);
                        }
                        catch
                        {
                        }
                    }

                    _client.Dispose();
                }

                // The lock is disposed last, so connect or disconnect calls made after this point
                // fail when they try to wait on it.
                _connectionLock.Dispose();
                _cancelTokenSource.Dispose();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// 连接状态变更事件参数
    /// </summary>
    public class ConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected { get; }

        /// <summary>
        /// 状态消息
        /// </summary>
        public string Message { get; }

        public ConnectionEventArgs(bool isConnected, string message)
        {
            IsConnected = isConnected;
            Message = message;
        }
    }
}
