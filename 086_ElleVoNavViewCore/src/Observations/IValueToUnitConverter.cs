/*
 * Property provider that reads double data and can switch to another Unit.
 */
namespace ElleVo.NavViewCore.Observations
{
    public interface IValueToUnitConverter : IPropertyProvider
    {
        IDoubleData PropertySource { get; }

        void UpdateUnits(Common.Units.Unit unit);
    }
}
