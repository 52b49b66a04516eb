namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// Data of an /orientations/{vehicle}/{solution} publish: time in Unix seconds, angles in
    /// degrees.
    /// </summary>
    internal class Orientation
    {
        public double Time { get; set; }

        public double Heading { get; set; }

        public double Pitch { get; set; }

        public double Roll { get; set; }
    }
}
