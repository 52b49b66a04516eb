/*
 * Wraps the loop, reverse, speed-multiplier, pause and step fields inherited from SyncPlayer in
 * public properties, so file playback can be controlled. SyncPlayerFactory creates this type only
 * when the channels' media source is a file.
 */
namespace ElleVo.Video.Models
{
    class FileSyncPlayer : SyncPlayer, IFileProcessor
    {
        public FileSyncPlayer() : base() { }
        public bool Loop
        {
            get => loop;
            set => loop = value;
        }

        public bool IsReverse
        {
            get => isReverse;
            set => isReverse = value;
        }

        public double SpeedMultiplier
        {
            get => speedMultiplier;
            set => speedMultiplier = value;
        }

        public bool IsPaused
        {
            get => isPaused; 
            set => isPaused = value;
        }

        public bool Step
        {
            get => step;
            set => step = value;
        }
    }
}
