/*
 * Per-axis conversions of a value to its scaled and unscaled forms.
 */
namespace ElleVo.Common.Charts.Views
{
    public interface IScaledChart
    {
        double GetScaledX(double x);
        double GetScaledY(double y);

        double GetUnscaledX(double x);
        double GetUnscaledY(double y);
    }
}
