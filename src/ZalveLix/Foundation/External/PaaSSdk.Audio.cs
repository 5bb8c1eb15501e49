/*
 * Turns stream audio on or off through the native SDK on a thread-pool thread, and reports true
 * when the native call returns non-zero.
 */
namespace ZalveLix.Foundation.External;

public unsafe partial class PaaSSdk
{
    public partial class PaaSClient
    {
        /// <summary>打开或关闭串流声音（SDK 的 audioOpen / audioClose），如群组混音</summary>
        public Task<bool> GroupMixedAudio(bool open)
        {
            ThrowIfDisposed();
            return Task.Run(() => (open ? NativeMethods.audioOpen(handle) : NativeMethods.audioClose(handle)) != 0);
        }
    }
}
