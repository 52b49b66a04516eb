/*
 * Exposes one property of a data source's observations as a typed stream of values. The factory
 * picks the property by name, closes ObservationPropertySource over the observation and property
 * types, and restores settings from XML; ToXElement writes the PropertyName that Create reads
 * back. Each incoming observation first updates CurrentObservation in the base class.
 * ProcessObservation then extracts the property and raises NewData, followed by the untyped
 * notification.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public static class ObservationSourceFactory
    {
        public static IObservationPropertySource Create(XElement element)
        {
            var ds = element.Element("DataSource");
            var dsId = (Guid)ds.Attribute("Id");
            // Looks the source up by the saved Id; when none matches and the Id is Guid.Empty, the
            // None source of DoubleObservation is used instead.
            var source = RealTimeObservationService.Instance.FirstOrDefault(i => i.Id == dsId);
            if(source == null && dsId == Guid.Empty)
            {
                source = DataSource<DoubleObservation>.None;
            }
            var propertyName = (string)element.Element("PropertyName");
            // First throws InvalidOperationException when the observation type has no public
            // property with the saved name.
            var property = source.ObservationType.GetProperties().First(i => i.Name == propertyName);
            
            // The restored source gets a new Id, and FromXElement then restores only DisplayName.
            var result =  Create(Guid.NewGuid(), source,property);

            result.FromXElement(element);

            return result;
        }

        public static IObservationPropertySource Create(Guid id, DataSource dataSource, PropertyInfo propertyInfo)
        {
            return Activator.CreateInstance(typeof(ObservationPropertySource<,>).MakeGenericType(dataSource.ObservationType, propertyInfo.PropertyType),id, dataSource, propertyInfo) as IObservationPropertySource;
        }
    }

    public class ObservationPropertySource<T, TU> : ObservationDataSource<T>, IPropertyProvider<TU>, IObservationPropertySource where T : Observation
    {
        private readonly Func<T, TU> valueSelector;

        public ObservationPropertySource(Guid id, DataSource<T> dataSource, PropertyInfo propertyInfo) : base(dataSource)
        {
            this.Id = id;
            this.PropertyInfo = propertyInfo;

            // Built once from the property's getter and used for every read in CurrentProperty and
            // ProcessObservation.
            this.valueSelector = MethodInfoToFunc.BuildGetAccessor<T, TU>(propertyInfo.GetGetMethod());
        }


        public override XElement ToXElement(XName name)
        {
            var t = base.ToXElement(name);
            if(this.PropertyInfo != null)
            {
                t.Add(new XElement("PropertyName", this.PropertyInfo.Name));
            }
            return t;
        }

        public PropertyInfo PropertyInfo { get; protected set; }

        public override Type PropertyType => this.PropertyInfo.PropertyType;

        public Unit Unit => UnitConverter.GetDisplayUnit(this.PropertyType);

        public TU CurrentProperty
        {
            get
            {
                // Before any observation arrives, returns the unit converter's invalid value for
                // the property type, or default(TU) when that value is null.
                if (this.CurrentObservation != default(T))
                    return this.valueSelector(this.CurrentObservation);
                object invalidValue = UnitConverter.GetInvalidValue(this.PropertyType);
                return invalidValue == null ? default(TU) : (TU) invalidValue;
            }
        }

        protected override void ProcessObservation(T observation)
        {
            var property = this.valueSelector(observation);
            this.NotifyNewData(property);
            this.NotifyNewObservationNoType();
        }

        public event EventHandler<EventArgs<TU>> NewData;

        public void NotifyNewData(TU data)
        {
            this.NewData?.Invoke(this, new EventArgs<TU>(data));
        }
    }
}
