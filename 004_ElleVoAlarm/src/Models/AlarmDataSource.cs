/*
 * Turns saved alarm-source XML, or a chosen data source, property and unit, into objects that each
 * yield one double for alarm evaluation. AlarmSourceFactory reads the XML and returns one of three
 * things: a static source, a typed real-time source, or a placeholder when reading fails. It
 * reaches the generic AlarmDataSourceFactory through reflection, and that factory builds
 * AlarmDataSource<T, TU> with Activator. The typed source caches the latest observation delivered
 * by its ObservationObserver and converts the selected property into the chosen unit only when
 * GetDouble is called; Load and Unload pass through to that observer. ToXElement writes the
 * elements that Create(XElement) reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Alarm.Models
{
    /// <summary>
    /// Works from runtime types: the generic arguments for AlarmDataSource&lt;T, TU&gt; are taken
    /// from dataSource.ObservationType and propertyInfo.PropertyType.
    /// </summary>
    static class AlarmSourceFactory
    {
        /// <summary>
        /// Rebuilds a source from an element written by ToXElement. Any exception inside the try,
        /// on either the static or the real-time path, yields a PlaceHolderAlarmDataSource carrying
        /// the element's Id, Name and Description.
        /// </summary>
        public static AlarmDataSource Create(XElement element)
        {
            try
            {
                var name = element.GetElementValue("Name");
                var isRealTime = element.GetElementValue("IsRealTime", defaultValue: true);
                
                // Static sources need no DataSource element. Only StaticValue is read here, plus
                // Id, Name and Description through the base constructor.
                if (!isRealTime)
                {
                    var staticValue = element.GetElementValue<double>("StaticValue");
                    return CreateStaticEx(name, staticValue, element);
                }

                var dataSourceElement = element.Element("DataSource");
                if (dataSourceElement == null)
                    throw new InvalidOperationException("Datasource element not found");
                
                // If no service entry has this Id, FirstOrDefault returns null and the dereference
                // on the next line throws, which the catch below turns into a placeholder.
                var dataSource = RealTimeObservationService.Instance.FirstOrDefault(i => i.Id == (Guid)dataSourceElement.Attribute("Id"));
                var propertyName = (string)element.Element("PropertyName");
                // First throws when the observation type has no public property named
                // PropertyName, which also sends control to the catch.
                var propertyInfo = dataSource.ObservationType.GetProperties().First(i => i.Name == propertyName);

                var unitName = (string)element.Element("UnitName");
                var units = AlarmDataSource.GetUnits(propertyInfo.PropertyType);
                // A missing or unknown UnitName falls back to the first unit offered for the
                // property type; First throws if that type offers none.
                var unit = units.FirstOrDefault(i => i.Name == unitName) ?? units.First();

                return CreateEx(name, dataSource, propertyInfo, unit, element);
            }
            catch
            {
                // Can't rely on loading of dataSource being done in order so we return a placeholder
                return new PlaceHolderAlarmDataSource(element);
            }

        }

        /// <summary>
        /// GetMethod("Create") resolves by name alone, so AlarmDataSourceFactory must keep exactly
        /// one method called Create. MakeGenericMethod then supplies T from the observation type
        /// and TU from the property type.
        /// </summary>
        public static AlarmDataSource Create(string name, DataSource dataSource, PropertyInfo propertyInfo, Unit unit)
        {
            return typeof(AlarmDataSourceFactory).GetMethod("Create")
                .MakeGenericMethod(dataSource.ObservationType, propertyInfo.PropertyType)
                .Invoke(null, new object[] { name, dataSource, propertyInfo, unit }) as AlarmDataSource;
        }

        /// <summary>
        /// Same reflective route as Create, but to CreateEx, so the new source also takes its Id
        /// and Description from the element.
        /// </summary>
        private static AlarmDataSource CreateEx(string name, DataSource dataSource, PropertyInfo propertyInfo, Unit unit, XElement element)
        {
            return typeof(AlarmDataSourceFactory).GetMethod("CreateEx")
                .MakeGenericMethod(dataSource.ObservationType, propertyInfo.PropertyType)
                .Invoke(null, new object[] { name, dataSource, propertyInfo, unit, element }) as AlarmDataSource;
        }

        /// <summary>
        /// Creates a static source with a fresh Id, whereas CreateStaticEx keeps the Id from the
        /// element.
        /// </summary>
        public static AlarmDataSource CreateStatic(string name, double staticValue)
        {
            return new StaticAlarmDataSource(name, staticValue);
        }
        
        private static AlarmDataSource CreateStaticEx(string name, double staticValue, XElement element)
        {
            return new StaticAlarmDataSource(element, name, staticValue);
        }
        
    }
    
    /// <summary>
    /// Common base for alarm inputs. GetDouble returns the current value; the placeholder and
    /// static subclasses report a null DataSource.
    /// </summary>
    abstract class AlarmDataSource : IUniqueName
    {
        public abstract DataSource DataSource { get; }

        public abstract double GetDouble();

        protected AlarmDataSource() : this(Guid.NewGuid())
        {

        }

        /// <summary>
        /// The parameterless and XElement constructors both chain here, so IsRealTime is false and
        /// StaticValue is 0 until a subclass sets them.
        /// </summary>
        protected AlarmDataSource(Guid id)
        {
            Id = id;
            Name = @"New Alarm Data Source";
            Description = string.Empty;
            IsRealTime = false;
            StaticValue = 0;
        }

        /// <summary>
        /// Casting the Id attribute throws if it is missing. Name is read with n/a as the fallback
        /// argument, and Description becomes null when its element is absent, because the string
        /// cast of a null XElement yields null.
        /// </summary>
        protected AlarmDataSource(XElement element) : this((Guid)element.Attribute("Id"))
        {
            Name = element.GetElementValue("Name", @"n/a");
            Description = (string)element.Element("Description");            
        }



        /// <summary>
        /// Writes the layout read by AlarmSourceFactory.Create(XElement). DataSource, PropertyName
        /// and UnitName are written only when set, so static and placeholder sources produce just
        /// the common elements plus IsRealTime and StaticValue.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description));

            if (DataSource != null)
                element.Add(new XElement("DataSource", 
                        new XAttribute("Id", DataSource.Id), 
                        new XAttribute("Name",DataSource.FullName)));

            if (PropertyInfo != null)
                element.Add(new XElement("PropertyName", PropertyInfo.Name));


            if (Unit != null)
                element.Add(new XElement("UnitName", Unit.Name));
            
            element.Add(new XElement("IsRealTime", IsRealTime));
            element.Add(new XElement("StaticValue", StaticValue));

            return element;
        }


        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        
        public PropertyInfo PropertyInfo { get; protected set; }
        public Unit Unit { get; protected set; }
        public bool IsRealTime { get; protected set; }
        public double StaticValue { get; protected set; }

        public event EventHandler<EventArgs<double>> NewValue;

        protected void NotifyNewValue(double value)
        {
            NewValue?.Invoke(this, value);
        }

        /// <summary>
        /// Returns the properties of type that pass PropertySupportHelper's default accepted-type
        /// filter.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            return PropertySupportHelper.GetProperties(type, PropertySupportHelper.GetDefaultAcceptedTypes());
        }

        /// <summary>
        /// Units offered for a property type; Create(XElement) falls back to the first of these.
        /// </summary>
        public static IEnumerable<Unit> GetUnits(Type type)
        {
            return UnitConverter.GetUnits(type);
        }

        public virtual void Load()
        { }

        public virtual void Unload()
        { }
    }

    /// <summary>
    /// Returned when XML cannot be resolved. It keeps Id, Name and Description from the element,
    /// reports no DataSource and yields NaN from GetDouble. IsRealTime and StaticValue stay at the
    /// base defaults, so ToXElement writes false and 0 for them.
    /// </summary>
    class PlaceHolderAlarmDataSource : AlarmDataSource
    {
        public PlaceHolderAlarmDataSource()
        {

        }

        public PlaceHolderAlarmDataSource(XElement element)
            : base(element)
        {
            
        }

        public override DataSource DataSource
        {
            get { return null; }
        }

        public override double GetDouble()
        {
            return double.NaN;
        }
    }
    
    /// <summary>
    /// Generic half of construction, invoked through reflection by AlarmSourceFactory. Activator
    /// picks the AlarmDataSource&lt;T, TU&gt; constructor whose parameters match the four or five
    /// arguments.
    /// </summary>
    static class AlarmDataSourceFactory
    {
        public static AlarmDataSource<T, TU> Create<T, TU>(string name, DataSource<T> dataSource, PropertyInfo propertyInfo, Unit unit) where T : Observation
        {
            var typesOfT = new[] { typeof(T) , typeof(TU) };
            return Activator.CreateInstance(typeof(AlarmDataSource<,>).MakeGenericType(typesOfT), new object[] {name, dataSource, propertyInfo, unit }) as AlarmDataSource<T, TU>;
        }

        public static AlarmDataSource<T, TU> CreateEx<T, TU>(string name, DataSource<T> dataSource, PropertyInfo propertyInfo, Unit unit, XElement element) where T : Observation
        {
            var typesOfT = new[] { typeof(T), typeof(TU) };
            return Activator.CreateInstance(typeof(AlarmDataSource<,>).MakeGenericType(typesOfT), new object[] { name, dataSource, propertyInfo, unit, element }) as AlarmDataSource<T, TU>;
        }
    }
    
    /// <summary>
    /// Source with a fixed value: GetDouble returns StaticValue, and with DataSource null no
    /// data-source elements are saved.
    /// </summary>
    class StaticAlarmDataSource : AlarmDataSource
    {
        public StaticAlarmDataSource(string name, double staticValue)
        {
            IsRealTime = false;
            StaticValue = staticValue;
            Name = name;
        }
        
        /// <summary>
        /// name is assigned after base(element), so it replaces the Name read from the element.
        /// </summary>
        public StaticAlarmDataSource(XElement element, string name, double staticValue) : base(element)
        {
            IsRealTime = false;
            Name = name;
            StaticValue = staticValue;
        }

        public override DataSource DataSource
        {
            get { return null; }
        }

        public override double GetDouble()
        {
            return StaticValue;
        }
    }
    /// <summary>
    /// AlarmDataSource takes a DataSource and selects a particular property from that datasource.
    /// The extracted property is then converted to a double in the units specified.
    /// When constructing, a Func of type Func{T, TU} is created to extract the property of interest,
    /// then a unit converter converts the value TU to a double.
    /// </summary>
    /// <typeparam name="T">type of the typed datasource</typeparam>
    /// <typeparam name="TU">type of the property extracted</typeparam>
    class AlarmDataSource<T, TU> : AlarmDataSource where T :  Observation
    {
        private DataSource<T> dataSource;
        private ObservationObserver<T> observationObserver;
        /// <summary>
        /// Built once in Init from the property getter and applied to cachedObservation in
        /// GetDouble, before propertyToDouble converts the result into the chosen unit.
        /// </summary>
        private Func<T, TU> unitPropertyFromObservation;
        private Func<TU, double> propertyToDouble;
        /// <summary>
        /// Latest observation, either seeded from the source's LastObservation or set by the
        /// observer callback. Null means no value yet, and GetDouble then returns NaN.
        /// </summary>
        private T cachedObservation;

        public AlarmDataSource(string name, DataSource<T> dataSource, PropertyInfo propertyInfo, Unit unit)
        {
            Name = name;
            IsRealTime = true;
            Init(dataSource, propertyInfo, unit);
        }
        /// <summary>
        /// As in the other constructor, Name is set after base(element), so the name argument
        /// overrides the element's Name.
        /// </summary>
        public AlarmDataSource(string name, DataSource<T> dataSource, PropertyInfo propertyInfo, Unit unit, XElement element) : base(element)
        {
            Name = name;
            IsRealTime = true;
            Init(dataSource, propertyInfo, unit);
        }


        private void Init(DataSource<T> dataSourceInput, PropertyInfo propertyInfo, Unit unit)
        {
            dataSource = dataSourceInput;
            
            PropertyInfo = propertyInfo;
            Unit = unit;

            // When the source keeps its last observation, the cache is seeded at once, so
            // GetDouble has a value before the next observation arrives.
            var cachedObservationSource = dataSource as ICachedObservation<T>;
            if (cachedObservationSource != null && cachedObservationSource.LastObservation != null)
            {
                OnObservation(this, cachedObservationSource.LastObservation);
            
            }

            // The getter delegate and the unit converter are resolved once here and reused on
            // every GetDouble call.
            unitPropertyFromObservation = MethodInfoToFunc.BuildGetAccessor<T, TU>(propertyInfo.GetGetMethod());
            propertyToDouble = UnitConverter.GetUnitConverter<TU>(unit);

            // The observer routes each new observation to OnObservation.
            observationObserver = new ObservationObserver<T>(dataSourceInput, OnObservation);
        }

        public override DataSource DataSource
        {
            get { return dataSource; }
        }



        public override void Load()
        {
            base.Load();
            observationObserver.Load();
        }

        public override void Unload()
        {
            observationObserver.Unload();
        }

        /// <summary>
        /// Only stores the observation; conversion waits until GetDouble, so unread observations
        /// cost just this assignment.
        /// </summary>
        private void OnObservation(object sender, T observation)
        {
            cachedObservation = observation;
        }

        /// <summary>
        /// Reads the cached observation's property and converts it to Unit, or returns NaN before
        /// any observation.
        /// </summary>
        public override double GetDouble()
        {
            if (cachedObservation == null)
                return double.NaN;

            return propertyToDouble(unitPropertyFromObservation(cachedObservation));
        }
    }
}
