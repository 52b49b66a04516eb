/*
 * Controls playback with play, pause and stop.
 */
namespace ElleVo.IODevice
{
    public interface IRawFilePlayer
    {
        void Play();

        void Pause();

        void Stop();
    }
}
