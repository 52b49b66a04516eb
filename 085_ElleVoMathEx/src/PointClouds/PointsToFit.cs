using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Statistics;
using ElleVo.Common.Extensions;
using ElleVo.MathEx.Geometry;

namespace ElleVo.MathEx.PointClouds
{
    /// <summary>
    /// Members carry implicit values 0 and 1; keep the order if values are stored.
    /// </summary>
    public enum PointsToFit
    {
        Used,//Returns points used or fit or inliers
        Selected //Returns points in original input data sets
    }
}
