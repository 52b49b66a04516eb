/*
 * Names four circle-fitting methods a caller can pick; no fitting logic appears here.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;



namespace ElleVo.MathEx.Geometry
{
    public enum CircleFitAlgorithm
    {
        HyperFit,
        LevenbergMarquardt,
        LeastSquares,
        LeastSquaresFixRadius,
    }
}
