using System.IO;
using Xunit;
using ZalveLix.Common;

namespace ZalveLix.Tests;

[Collection("AppDataDir")]
public class DiskTransferTests : IDisposable
{
    private readonly string _home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zalvelix-" + Guid.NewGuid().ToString("N"))).FullName;
    private readonly string _oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly List<HttpFileInfo> _opened = new();

    public DiskTransferTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _home);

    [Fact]
    public void SaveStopsRunningTransfersAndLoadDropsUploadsWhoseFileIsGone()
    {
        var kept = Path.Combine(_home, "a.txt");
        var gone = Path.Combine(_home, "gone.txt");
        File.WriteAllText(kept, "abc");
        File.WriteAllText(gone, "");
        var transfer = new HttpFileTransfer();
        var running = new LocalFileInfo(new FileInfo(kept), HttpFileTransferType.Upload) { State = HttpFileState.Processing, DirName = "/我的云盘", UriPath = new Uri("file://" + kept) };
        var lost = new LocalFileInfo(new FileInfo(gone), HttpFileTransferType.Upload) { State = HttpFileState.Stopping, UriPath = new Uri("file://" + gone) };
        var download = new DownloadFileInfo { Name = "b.txt", UriPath = new Uri("http://127.0.0.1/b.txt"), State = HttpFileState.Completed, Lenght = 10 };
        _opened.AddRange(new[] { running, lost });
        transfer.AddRange(new HttpFileInfo[] { running, lost, download });

        transfer.Save("test");
        lost.FileStream.Dispose();
        File.Delete(gone);
        var loaded = new HttpFileTransfer();
        loaded.Load("test");

        Assert.Equal(HttpFileState.Stopping, running.State);
        var list = loaded.ToList().ToList();
        _opened.AddRange(list);
        Assert.Equal(2, list.Count);
        var up = Assert.IsType<LocalFileInfo>(list[0]);
        Assert.Equal((HttpFileState.Stopping, "/我的云盘", 3L), (up.State, up.DirName, up.Size));
        Assert.NotNull(up.FileStream);
        var down = Assert.IsType<DownloadFileInfo>(list[1]);
        Assert.Equal((HttpFileState.Completed, 10L), (down.State, down.Lenght));
        Assert.False(loaded.IsUpload(HttpFileState.Waiting));
    }

    public void Dispose()
    {
        _opened.ForEach(x => x.FileStream?.Dispose());
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldHome);
        Directory.Delete(_home, true);
    }
}
