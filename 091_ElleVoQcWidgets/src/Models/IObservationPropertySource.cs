/*
 * An observation source tied to one reflected property and unit, which can change units and build
 * its own view model.
 */
using ElleVo.Common.Units;

namespace ElleVo.QcWidgets.Models;

interface IObservationPropertySource : IQcObservationSource, ITrendLine
{
    System.Reflection.PropertyInfo PropertyInfo { get; }
    Unit Unit { get; }

    ViewModels.ITimeSeriesObservationSourceViewModel CreateViewModel();

    void UpdateUnits(Unit unit);
}
