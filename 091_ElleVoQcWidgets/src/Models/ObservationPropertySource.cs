/*
 * Reads one property of each observation through a compiled getter and exposes it both as a number
 * and as a string in a chosen unit. The constructor builds the getter from the PropertyInfo.
 * UpdateUnits swaps the unit and rebuilds the converters along with the composed ObsToDoubleFunc
 * and ObsToStringFunc, and CreateViewModel wraps the whole source.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.QcWidgets.Properties;
using ElleVo.QcWidgets.ViewModels;

namespace ElleVo.QcWidgets.Models
{
	internal class ObservationPropertySource<T, TU> : QcObservationSource<T>, IObservationPropertySource
        where T : Observation
    {
        public PropertyInfo PropertyInfo { get; protected set; }
        public Unit Unit { get; protected set; }

        private readonly Func<T, TU> valueSelector;
        private Func<TU, double> unitConverter;
        private Func<TU, string> stringConverter;

        public Func<T, double> ObsToDoubleFunc { get; private set; }
        public Func<T, string> ObsToStringFunc { get; private set; }

        public ObservationPropertySource(Guid id, DataSource<T> dataSource, PropertyInfo propertyInfo, Unit unit)
            : base(dataSource)
        {
            this.Id = id;
            this.PropertyInfo = propertyInfo;
            // propertyInfo must not be null. GetGetMethod returns only a public getter, which is
            // turned into a delegate from T to TU.
            this.valueSelector = MethodInfoToFunc.BuildGetAccessor<T, TU>(propertyInfo.GetGetMethod());
            this.UpdateUnits(unit);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // PropertyName and UnitName are left out when unset, so a reader of this XML has to
            // handle their absence.
            if (this.PropertyInfo != null)
            {
                element.Add(new XElement("PropertyName", this.PropertyInfo.Name));
            }
            if (this.Unit != null)
            {
                element.Add(new XElement("UnitName", this.Unit.Name));
            }
            return element;
        }

        public ITimeSeriesObservationSourceViewModel CreateViewModel()
        {
            return new TimeSeriesObservationSourceViewModel<T, TU>(this);
        }

        public void UpdateUnits(Unit unit)
        {
            this.Unit = unit;
            this.unitConverter = Common.Units.UnitConverter.GetUnitConverter<TU>(unit);
            this.stringConverter = UnitStringConverter.GetUnitStringConverter<TU>(unit);
            // These lambdas read the converter fields at call time, so they always use the
            // converters from the most recent UpdateUnits call.
            this.ObsToDoubleFunc = o => unitConverter(valueSelector(o));
            this.ObsToStringFunc = o => stringConverter(valueSelector(o));
        }
    }
}
