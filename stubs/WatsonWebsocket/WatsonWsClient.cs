// 替代 WatsonWebsocket 包（WatsonWsClient，包源不提供）：基于 ClientWebSocket 的 WebSocket 客户端
using System.Net.WebSockets;

namespace WatsonWebsocket
{
    /// <summary>连接、断开和收到每条完整消息时触发事件的 WebSocket 客户端</summary>
    public class WatsonWsClient : IDisposable
    {
        private readonly Uri serverUri;
        private ClientWebSocket socket = new();
        private CancellationTokenSource cancellation;
        private readonly SemaphoreSlim sendLock = new(1, 1);

        public WatsonWsClient(string serverIp, int serverPort, bool ssl = false)
            : this(new Uri($"{(ssl ? "wss" : "ws")}://{serverIp}:{serverPort}"))
        {
        }

        public WatsonWsClient(Uri uri)
        {
            serverUri = uri;
        }

        /// <summary>
        /// This is stored but never read. The package uses it to keep send and receive counters in
        /// its Stats property, which this stub does not have.
        /// </summary>
        public bool EnableStatistics { get; set; } = true;

        public bool Connected => socket.State == WebSocketState.Open;

        public event EventHandler ServerConnected;
        public event EventHandler ServerDisconnected;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public void ConfigureOptions(Action<ClientWebSocketOptions> options)
        {
            options?.Invoke(socket.Options);
        }

        public async Task StartAsync()
        {
            cancellation = new CancellationTokenSource();
            try
            {
                await socket.ConnectAsync(serverUri, cancellation.Token);
            }
            catch (Exception) when (!Connected)
            {
                ServerDisconnected?.Invoke(this, EventArgs.Empty);
                return;
            }
            ServerConnected?.Invoke(this, EventArgs.Empty);
            _ = Task.Run(() => ReceiveLoop(cancellation.Token));
        }

        public async Task StopAsync()
        {
            if (Connected)
            {
                try
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                }
                catch (WebSocketException)
                {
                }
            }
            cancellation?.Cancel();
        }

        public void Stop() => _ = StopAsync();

        public Task<bool> SendAsync(string data, WebSocketMessageType msgType = WebSocketMessageType.Text, CancellationToken token = default)
        {
            return SendAsync(System.Text.Encoding.UTF8.GetBytes(data ?? string.Empty), msgType, token);
        }

        public async Task<bool> SendAsync(byte[] data, WebSocketMessageType msgType = WebSocketMessageType.Binary, CancellationToken token = default)
        {
            if (!Connected) return false;
            await sendLock.WaitAsync(token);
            try
            {
                await socket.SendAsync(data, msgType, true, token);
                return true;
            }
            catch (WebSocketException)
            {
                return false;
            }
            finally
            {
                sendLock.Release();
            }
        }

        private async Task ReceiveLoop(CancellationToken token)
        {
            var buffer = new byte[64 * 1024];
            using var message = new System.IO.MemoryStream();
            try
            {
                while (!token.IsCancellationRequested && socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, token);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    var data = new ArraySegment<byte>(message.ToArray());
                    message.SetLength(0);
                    MessageReceived?.Invoke(this, new MessageReceivedEventArgs(data, result.MessageType));
                }
            }
            catch (Exception e) when (e is WebSocketException or OperationCanceledException)
            {
            }
            ServerDisconnected?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            cancellation?.Cancel();
            socket.Dispose();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>从服务器收到的一条完整消息</summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(ArraySegment<byte> data, WebSocketMessageType messageType)
        {
            Data = data;
            MessageType = messageType;
        }

        public ArraySegment<byte> Data { get; }

        public WebSocketMessageType MessageType { get; }
    }
}
