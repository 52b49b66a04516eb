/*
 * Small value type pairing a count with X and Y values; Empty has a count of zero and NaN for both
 * coordinates.
 */
namespace ElleVo.AdcpProfiler.Models.Processing
{
    struct Sample
    {
        public Sample(int count, 
                      double x, 
                      double y)
        {
            Count = count;
            X = x;
            Y = y;
        }

        public int Count { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        public static readonly Sample Empty = new Sample(0, double.NaN, double.NaN);
    }
}
