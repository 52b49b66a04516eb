/*
 * Carries a progress message and elapsed time that a running command reports.
 */
namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class CommandProgress
    {
        public string Text { get; set; }

        public double ElapsedTime { get; set; }
    }
}
