/*
 * Probes several endpoints at once and picks the one that answered fastest.
 * GetFastestConnectionAsync drops blank and duplicate entries, runs one MeasureAsync per endpoint
 * in parallel and takes the smallest round trip among non-null results. MeasureAsync times a TCP
 * connect for an ip:port with a non-zero port and pings anything else; timeouts and network errors
 * become null.
 */
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ZalveLix.Foundation.External;

/// <summary>同时测速多个服务器，取应答最快的一个</summary>
public static class NetworkSpeed
{
    public sealed record Result(string Endpoint, long RoundtripTime);

    /// <summary>
    /// "ip:port" 以 TCP 连接计时，只有主机名的用 ping；timeout 毫秒内未应答的不计
    /// 全部未应答时返回 null
    /// </summary>
    public static async Task<Result> GetFastestConnectionAsync(List<string> endpoints, int timeout)
    {
        var results = await Task.WhenAll(endpoints.Where(e => !string.IsNullOrWhiteSpace(e)).Distinct()
            .Select(e => MeasureAsync(e, timeout)));
        // MinBy over an empty sequence of a reference type yields null, so when no endpoint
        // answers the caller gets null.
        return results.Where(r => r != null).MinBy(r => r.RoundtripTime);
    }

    private static async Task<Result> MeasureAsync(string endpoint, int timeout)
    {
        try
        {
            if (IPEndPoint.TryParse(endpoint, out var ipEndPoint) && ipEndPoint.Port != 0)
            {
                var watch = Stopwatch.StartNew();
                using var client = new TcpClient();
                using var cancellation = new CancellationTokenSource(timeout);
                // The token cancels the connect after timeout milliseconds; the resulting
                // OperationCanceledException is caught below and becomes null.
                await client.ConnectAsync(ipEndPoint, cancellation.Token);
                return new Result(endpoint, watch.ElapsedMilliseconds);
            }

            using var ping = new Ping();
            var reply = await ping.SendPingAsync(endpoint, timeout);
            return reply.Status == IPStatus.Success ? new Result(endpoint, reply.RoundtripTime) : null;
        }
        catch (Exception e) when (e is SocketException or OperationCanceledException or PingException)
        {
            return null;
        }
    }
}
