/*
 * Base class for media playback whose five operations default to doing nothing; subclasses may
 * override any of them.
 */
namespace ZalveLix.Services
{
    public abstract class IMediaService
    {
        public virtual void Play() { }
        public virtual void Pause() { }
        public virtual void Stop() { }
        public virtual void Rewind() { }
        public virtual void FastForward() { }
    }
}
