/*
 * Keeps a set of monitor cards and polls each card's preview image over HTTP about once a second.
 * AddHttp registers a card and starts the single polling loop when none is running. The loop
 * fetches all registered cards, up to six at a time, waits one second and ends once the set is
 * empty. Each fetch decodes the image to BGRA pixels and hands them to the card on the UI thread.
 * A 401 removes the card from polling.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Windows;
using Serilog;
using SkiaSharp;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Foundation;

/// <summary>监控台非 PaaS 卡片的预览图轮询（GET ImageUrl → 解码 → ImageRender）</summary>
public static class HttpImage
{
    /// <summary>
    /// Used as a concurrent set; the byte value carries no meaning.
    /// </summary>
    private static readonly ConcurrentDictionary<MachineMonitorItemViewModel, byte> items = new();
    private static readonly ConcurrentDictionary<MachineMonitorItemViewModel, int> authFails = new();
    private static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(5) };
    /// <summary>
    /// 1 while a loop exists. Interlocked.Exchange lets only the caller that flips it from 0 to 1
    /// start a loop.
    /// </summary>
    private static int running;

    public static void AddHttp(MachineMonitorItemViewModel vm)
    {
        items[vm] = 0;
        if (Interlocked.Exchange(ref running, 1) == 0)
            _ = Task.Run(LoopAsync);
    }

    public static void RemoveHttp(MachineMonitorItemViewModel vm)
    {
        items.TryRemove(vm, out _);
    }

    public static void RemoveHttps()
    {
        items.Clear();
        authFails.Clear();
    }

    private static async Task LoopAsync()
    {
        try
        {
            while (!items.IsEmpty)
            {
                // Snapshots the keys, so cards added or removed during a pass take effect on the
                // next pass.
                await Parallel.ForEachAsync(items.Keys.ToList(), new ParallelOptions { MaxDegreeOfParallelism = 6 },
                    async (vm, _) => await LoadAsync(vm));
                await Task.Delay(1000);
            }
        }
        finally
        {
            // Clears the flag, then checks again: a card added after the loop saw an empty set,
            // but before the flag was cleared, would otherwise be left with no loop running.
            Interlocked.Exchange(ref running, 0);
            if (!items.IsEmpty && Interlocked.Exchange(ref running, 1) == 0)
                _ = Task.Run(LoopAsync);
        }
    }

    private static async Task LoadAsync(MachineMonitorItemViewModel vm)
    {
        var url = vm.ImageUrl;
        if (string.IsNullOrWhiteSpace(url))
            return;
        try
        {
            using var response = await client.GetAsync(url);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Counts 401s per card; a later successful decode resets the count.
                var fails = authFails.AddOrUpdate(vm, 1, (_, n) => n + 1);
                items.TryRemove(vm, out _);
                // Asks for a refresh only on the first three 401s; after that the card stays out
                // of polling.
                if (fails <= 3)
                    Application.Current?.Dispatcher.BeginInvoke(async () => await vm.Refresh(true));
                return;
            }
            if (!response.IsSuccessStatusCode)
                return;

            var data = await response.Content.ReadAsByteArrayAsync();
            using var bitmap = SKBitmap.Decode(data)?.Copy(SKColorType.Bgra8888);
            // Skips the update when the card was removed while the request was in flight.
            if (bitmap == null || !items.ContainsKey(vm))
                return;
            authFails.TryRemove(vm, out _);
            // Pixels and size are copied out here, so the UI callback never touches the bitmap
            // that the using statement disposes.
            var bytes = bitmap.Bytes;
            var (w, h) = (bitmap.Width, bitmap.Height);
            Application.Current?.Dispatcher.BeginInvoke(() =>
            {
                vm.ImageBytes = bytes;
                vm.ImageWidth = w;
                vm.ImageHeight = h;
                // 1 for portrait or square and 0 for landscape: 720 x 1280 gives 1.
                vm.ImageOrientation = w <= h ? 1 : 0;
                vm.ImageRender(false);
            });
        }
        catch (Exception e)
        {
            // Network, timeout and decode failures are only logged at debug level; the card is
            // polled again on the next pass.
            Log.Debug(e, "HttpImage {0}", vm.PhoneVM?.DiskName);
        }
    }
}
