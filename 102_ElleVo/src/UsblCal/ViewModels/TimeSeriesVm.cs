/*
 * Two selector enums: one for the X, Y or Z axis, and one for observed value, residual or
 * standardized residual.
 */
namespace ElleVo.UsblCal.ViewModels
{
    public enum CoordinateTimeSeriesOption
    {
        X,
        Y,
        Z
    }

    public enum TimeSeriesValueOption
    {
        ObservedValue,
        Residual,
        StandardizedResidual
    }
}
