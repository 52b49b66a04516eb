/*
 * A plot value, its text, a priority and a radius, plus Height, Width, Rotation, NegHalfHeight and
 * NegHalfWidth.
 */
namespace ElleVo.Common.Charts.ViewModels
{
    public interface IRadialComparisonInfo
    {
        double PlotValue { get; }
        string ValueString { get; }
        int PriorityIndex { get; }
        double RadiusValue { get; }

        double Height { get; }
        double Width { get; }
        double Rotation { get; }
        double NegHalfHeight { get; }
        double NegHalfWidth { get; }
    }
}
