/*
 * Measures the distance between two points, and from a point to a box given by its minimum and
 * maximum corners.
 */
namespace ElleVo.Common.KdTree.DistanceFunctions
{
    public interface IDistanceFunction
    {
        double Distance(double[] point1, double[] point2);
        double DistanceToRectangle(double[] point, double[] minimum, double[] maximum);
    }
}
