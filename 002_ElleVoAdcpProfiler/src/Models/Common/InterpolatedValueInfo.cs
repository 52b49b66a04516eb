namespace ElleVo.AdcpProfiler.Models.Common
{
    /// <summary>
    /// Interpolated value with the index it came from.
    /// </summary>
    public class InterpolatedValueInfo
    {
        public InterpolatedValueInfo(int index, double value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; private set; }

        public double Value { get; private set; }
    }
}
