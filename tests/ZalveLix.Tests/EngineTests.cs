using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using BY;
using Xunit;
using ZalveLix.Foundation;
using ZalveLix.Models;

namespace ZalveLix.Tests;

public class EngineTests
{
    private const string Sn = "ACP20240101000001";

    [Fact]
    public void ExecuteFrame_WrapsBodyWithLengthSnTypeAndChecksum()
    {
        var frame = VVideoCommand.ExecuteFrame("SN1", [0x04, 0x41, 0x42], 0, 6);

        // The exact bytes hold the leading byte, the body length 3, the serial, type 6, the body,
        // a checksum byte and a trailing byte. Changing field order, width or checksum breaks
        // this.
        Assert.Equal(new byte[] { 0x68, 0, 0, 0, 3, 0, (byte)'S', (byte)'N', (byte)'1', 6, 0x04, 0x41, 0x42, 0x2e, 0x16 }, frame);
    }

    [Fact]
    public void Commands_CarryTypeAndData()
    {
        using var rate = JsonDocument.Parse(VVideoCommand.Rate(4));
        // Rate(4) gives type 5 with width 1280, and Rate(2) gives width 800.
        Assert.Equal(5, rate.RootElement.GetProperty("type").GetInt32());
        Assert.Equal(1280, rate.RootElement.GetProperty("data").GetProperty("width").GetInt32());
        using var lowRate = JsonDocument.Parse(VVideoCommand.Rate(2));
        Assert.Equal(800, lowRate.RootElement.GetProperty("data").GetProperty("width").GetInt32());

        using var home = JsonDocument.Parse(VVideoCommand.Home);
        Assert.Equal("keyCode", home.RootElement.GetProperty("type").GetString());
        Assert.Equal((int)KeyCode.KEYCODE_HOME, home.RootElement.GetProperty("data").GetProperty("key").GetInt32());
    }

    [Fact]
    public void WebRtcStats_GiveLatencyVideoSelectedPairAndRatesBetweenReports()
    {
        // A null constructor argument is enough for the stats parsing tested here.
        var channel = new VMediaStreamChannel(null);
        var reports = new List<WebRtcParams>();
        channel.WebRtcParams = reports.Add;

        // There are two reports. Rates come from the difference: 350,000 − 100,000 = 250,000
        // bytes, and lost (110 − 10) / ((1900 − 1000) + 100) = 10%.
        channel.OnSetStatsDeliverd(Stats(1_000_000, 100_000, 1000, 10));
        channel.OnSetStatsDeliverd(Stats(2_000_000, 350_000, 1900, 110));

        var first = reports[0];
        // The selected pair CP2 is used, not CP1: 0.035 s gives 35 ms.
        Assert.Equal(35, first.CurrentRoundTripTime);
        Assert.Equal(30, first.FramesPerSecond);
        Assert.Equal((720, 1280), (first.FrameWidth, first.FrameHeight));
        Assert.Equal(("relay", "10.0.0.2", 50000, "192.168.1.5"), (first.LocalCandidateType, first.LocalIp, first.LocalPort, first.LocalIceServer));
        Assert.Equal(("host", "10.0.0.9", 40000), (first.RemoteCandidateType, first.RemoteIp, first.RemotePort));
        // The first report has no earlier one, so PreReceive is 0.
        Assert.Equal(0, first.PreReceive);
        Assert.Equal(10, reports[1].LostRate);
        Assert.Equal(250_000, reports[1].PreReceive);
    }

    private static string Stats(long timestamp, int bytes, int packets, int videoLost) => $$"""
        [
          {"type":"transport","id":"T1","timestamp":{{timestamp}},"bytesReceived":{{bytes}},"packetsReceived":{{packets}},"selectedCandidatePairId":"CP2"},
          {"type":"candidate-pair","id":"CP1","currentRoundTripTime":0.5,"localCandidateId":"L9","remoteCandidateId":"R9"},
          {"type":"candidate-pair","id":"CP2","currentRoundTripTime":0.035,"localCandidateId":"L1","remoteCandidateId":"R1"},
          {"type":"local-candidate","id":"L1","candidateType":"relay","ip":"10.0.0.2","port":50000,"relatedAddress":"192.168.1.5"},
          {"type":"remote-candidate","id":"R1","candidateType":"host","ip":"10.0.0.9","port":40000},
          {"type":"inbound-rtp","id":"V1","kind":"video","framesPerSecond":30,"frameWidth":720,"frameHeight":1280,"packetsLost":{{videoLost}}},
          {"type":"inbound-rtp","id":"A1","kind":"audio","packetsLost":0}
        ]
        """;

    [Fact]
    public void UniqueIds_AreSixDigitsAndReusedAfterRelease()
    {
        // Ids are six-digit strings with no leading zero.
        var generator = new VUniqueIdGenerator();
        var first = generator.GetId();
        var second = generator.GetId();

        Assert.Matches("^[1-9][0-9]{5}$", (string)first);
        Assert.NotEqual(first, second);

        generator.ReleaseId(first);
        // Releasing the same id twice must not let it be handed out twice.
        generator.ReleaseId(first);
        Assert.Equal(first, generator.GetId());
        Assert.NotEqual(first, generator.GetId());
    }

    [Theory]
    [InlineData(0x01, true)]
    [InlineData(0x02, false)]
    public async Task VideoSocket_VerifiesWithCardToken(byte verifyResult, bool accepted)
    {
        // A random port may already be in use, which fails the test.
        int port = Random.Shared.Next(20000, 60000);
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var received = new TaskCompletionSource<byte[]>();
        _ = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            var buffer = new byte[4096];
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    break;
                }
                // TrySetResult succeeds only for the first binary message, so only the first frame
                // gets a reply.
                if (result.MessageType == WebSocketMessageType.Binary && received.TrySetResult(buffer[..result.Count]))
                {
                    // The last body byte decides the answer: 0x01 gives Success, 0x02
                    // VerifyFailed.
                    var reply = VVideoCommand.ExecuteFrame(Sn, [0, 0, 0, verifyResult], 0, 0x5c);
                    await socket.SendAsync(reply, WebSocketMessageType.Binary, true, CancellationToken.None);
                }
            }
        });

        var webSocket = new VVideoRenderer.VVideoWebSocket(Sn, "127.0.0.1", port);
        var code = await webSocket.ConnectServerAsync("card-token");
        webSocket.Dispose();

        Assert.Equal(accepted ? VVideoCode.Success : VVideoCode.VerifyFailed, code);
        // The verify frame is type 6 with a body of 0x04 followed by the ASCII card token.
        Assert.Equal(VVideoCommand.ExecuteFrame(Sn, [0x04, .. Encoding.ASCII.GetBytes("card-token")], 0, 6), await received.Task);
    }
}
