namespace ZalveLix.Foundation.External;

public unsafe partial class PaaSSdk
{
    public partial class PaaSClient
    {
        /// <summary>Opens or closes the stream's audio (the SDK's audioOpen / audioClose), e.g. for a group of phones.</summary>
        public Task<bool> GroupMixedAudio(bool open)
        {
            ThrowIfDisposed();
            return Task.Run(() => (open ? NativeMethods.audioOpen(handle) : NativeMethods.audioClose(handle)) != 0);
        }
    }
}
