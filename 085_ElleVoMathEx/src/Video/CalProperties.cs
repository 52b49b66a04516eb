/*
 * Holds calibration values in public settable properties with no checks; sensor dimensions and
 * focal length use Length, fields of view use Angle, and the other numbers are plain doubles.
 */
using ElleVo.Common.Units;

namespace ElleVo.MathEx.Video
{
    public class CalProperties
    {
        public Length SensorWidth { get; set; }
        public Length SensorHeight { get; set; }
        public Angle FovX { get; set; }
        public Angle FovY { get; set; }
        public Length FocalLength { get; set; }
        public double PrinciplePointX { get; set; }
        public double PrinciplePointY { get; set; }
        public double AspectRatio { get; set; }
        public Size Size { get; set; }
        public double CalibrationError { get; set; }
    }
}
