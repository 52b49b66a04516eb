using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Plot
{
    /// <summary>
    /// One magnetometer sensor's reading: the three field components and the total field as the
    /// sensor reports them. A component that was not reported is MagneticField.Invalid.
    /// </summary>
    public class SensorData
    {
        public SensorData(MagneticField x, MagneticField y, MagneticField z, MagneticField total)
        {
            X = x;
            Y = y;
            Z = z;
            Total = total;
        }

        public MagneticField X { get; }
        public MagneticField Y { get; }
        public MagneticField Z { get; }
        public MagneticField Total { get; }
    }
}
