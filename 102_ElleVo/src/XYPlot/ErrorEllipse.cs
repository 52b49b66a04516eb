/*
 * Plain data for an ellipse: two axes, a rotation, latitude and longitude offsets, and a name that
 * starts empty.
 */
namespace XYPlot
{
    public class ErrorEllipse
    {
        public double aAxis;
        public double bAxis;
        public double rotation;
        public double latOffset;
        public double lonOffset;

        public string name = string.Empty;
    }
}
