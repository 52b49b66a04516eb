/*
 * Holds the plot settings of one chart series fed by a data source, and saves and restores them as
 * XML. The non-generic base does three things: it keeps the settings and their defaults, handles
 * the XML round trip, and raises ConfigChanged when asked. The generic subclass ties the series to
 * typed observations. For each new one it stores it, raises NewObservation and then calls
 * ProcessObservation. Initialize and Cleanup load and unload the observer that the subclass
 * constructor sets up. The factory builds position sources directly or from saved XML, and builds
 * property sources by closing a generic type over the observation and property types found at run
 * time.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using TrendLineTypeCommon = ElleVo.Common.Charts.ViewModels.TrendLineTypeCommon;

namespace ElleVo.QcWidgets.Models
{
    /// <summary>
    /// Base for series that carry both chart settings and trend line settings; subclasses must
    /// supply Initialize and Cleanup.
    /// </summary>
    internal abstract class QcObservationSource : IQcObservationSource, ITrendLine
    {
        /// <summary>
        /// Set once in the constructor; it supplies the DataSource child written by ToXElement and
        /// the DisplayName fallback used by FromXElement.
        /// </summary>
        private readonly DataSource dataSource;

        public abstract void Initialize();
        public abstract void Cleanup();

        /// <summary>
        /// A new Id is generated on every construction, so a source rebuilt from XML gets a fresh
        /// Id unless a subclass assigns one. YMaximumValue and YMinimumValue start as NaN, and the
        /// trend line starts as None with a period of 1.
        /// </summary>
        protected QcObservationSource(DataSource dataSource)
        {
            Id = Guid.NewGuid();
            this.dataSource = dataSource;

            Plot = true;
            Thickness = 2;
            Color = Colors.Green;
            HighWarningColor = Colors.Yellow;
            LowWarningColor = Colors.Yellow;
            YMaximumValue = double.NaN;
            YMinimumValue = double.NaN;
            TrendLineType = TrendLineTypeCommon.None;
            TrendLineColor = Colors.Yellow;
            TrendLineThickness = 1.0;
            TrendLinePeriod = 1;
            TrendLineZIndex = 1;
            UpdateInterval = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Writes every setting as a child of an element with the given name. Colors go through
        /// ToColorString and the trend line settings are nested under a TrendLine child. The source
        /// is stored by Id and full name, which is the Id the factory reads back. LINQ to XML
        /// writes UpdateInterval in its XmlConvert duration form, and the TimeSpan? cast in
        /// FromXElement reads that form back.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("DisplayName", DisplayName),
                new XElement("Plot", Plot),
                new XElement("Thickness", Thickness),
                new XElement("Color", Color.ToColorString()),
                new XElement("YMaximumValue", YMaximumValue),
                new XElement("YMinimumValue", YMinimumValue),
                new XElement("HighWarningColor", HighWarningColor.ToColorString()),
                new XElement("LowWarningColor", LowWarningColor.ToColorString()));

            element.Add(new XElement("UpdateInterval", UpdateInterval));
            element.Add(TrendLineToXElement("TrendLine"));

            element.Add(new XElement(
                "DataSource",
                new XAttribute("Id", dataSource.Id),
                new XAttribute("Name", dataSource.FullName)));

            return element;
        }

        /// <summary>
        /// Applies saved settings over the current ones, and a null element changes nothing. A
        /// missing child leaves its property at its present value, except DisplayName, which falls
        /// back to the source's full name. Text that does not parse makes the nullable cast throw,
        /// since LINQ to XML gives null only for a missing element.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;
            DisplayName = (string) element.Element("DisplayName") ?? dataSource.FullName;
            Plot = (bool?) element.Element("Plot") ?? Plot;
            Thickness = (int?) element.Element("Thickness") ?? Thickness;
            Color = element.Element("Color").FromColorString(Color);
            LowWarningColor = element.Element("LowWarningColor").FromColorString(Color);
            HighWarningColor = element.Element("HighWarningColor").FromColorString(Color);
            YMaximumValue = (double?) element.Element("YMaximumValue") ?? YMaximumValue;
            YMinimumValue = (double?) element.Element("YMinimumValue") ?? YMinimumValue;
            // A missing TrendLine child keeps all current trend line settings.
            TrendLineFromXElement(element.Element("TrendLine"));
            UpdateInterval = (TimeSpan?) element.Element("UpdateInterval") ?? UpdateInterval;
        }

        /// <summary>
        /// The type is stored as its integer value so that TrendLineFromXElement can cast it back
        /// to the enum.
        /// </summary>
        private XElement TrendLineToXElement(XName name)
        {
            return new XElement(name,
                new XElement("TrendLineType", (int) TrendLineType),
                new XElement("TrendLineColor", TrendLineColor.ToColorString()),
                new XElement("TrendLineThickness", TrendLineThickness),
                new XElement("TrendLinePeriod", TrendLinePeriod),
                new XElement("TrendLineZIndex", TrendLineZIndex));
        }

        private void TrendLineFromXElement(XElement trendLineElement)
        {
            if (trendLineElement == null)
                return;
            // Unlike the other trend line fields, a missing TrendLineType becomes the enum value 0
            // instead of keeping the current type.
            TrendLineType = (TrendLineTypeCommon) ((int?) trendLineElement.Element("TrendLineType") ?? 0);
            TrendLineColor = (Color?) trendLineElement.Element("TrendLineColor").FromColorString(TrendLineColor) ??
                             Colors.Yellow;
            TrendLineThickness =
                (double?) trendLineElement.Element("TrendLineThickness") ?? TrendLineThickness;
            TrendLinePeriod = (int?) trendLineElement.Element("TrendLinePeriod") ?? TrendLinePeriod;
            TrendLineZIndex = (int?) trendLineElement.Element("TrendLineZIndex") ?? TrendLineZIndex;
        }

        /// <summary>
        /// Subclasses may set it; the base assigns a new Guid in its constructor.
        /// </summary>
        public Guid Id { get; protected set; }

        public DataSource DataSource => dataSource;
        public string DisplayName { get; set; }
        public bool Plot { get; set; }
        public int Thickness { get; set; }
        public Color Color { get; set; }
        public double YMaximumValue { get; set; }
        public double YMinimumValue { get; set; }
        public Color LowWarningColor { get; set; }
        public Color HighWarningColor { get; set; }
        public TimeSpan UpdateInterval { get; set; }

        public TrendLineTypeCommon TrendLineType { get; set; }
        public Color TrendLineColor { get; set; }
        public double TrendLineThickness { get; set; }
        public int TrendLinePeriod { get; set; }
        public int TrendLineZIndex { get; set; }
        
        /// <summary>
        /// Raised only when NotifyConfigChanged is called; setting a property does not raise it.
        /// </summary>
        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Binds the series to one observation type T, so the NewObservation handlers and
    /// ProcessObservation receive typed observations.
    /// </summary>
    internal abstract class QcObservationSource<T> : QcObservationSource, IQcObservationSource<T>
        where T : Observation
    {
        private readonly ObservationObserver<T> observationObserver;

        protected QcObservationSource(DataSource<T> dataSource) 
            : base(dataSource)
        {
            DataSourceT = dataSource;
            // A readonly field can be assigned only in a constructor, so it is passed here by
            // reference to ObservationObserver.Update, together with the source and OnObservation
            // as the callback.
            ObservationObserver.Update(ref observationObserver, dataSource, OnObservation);
        }

        public DataSource<T> DataSourceT { get; }
        /// <summary>
        /// Holds the last non-null observation received; null until the first one arrives.
        /// </summary>
        public T CurrentObservation { get; set; }

        public event EventHandler<Common.Events.EventArgs<T>> NewObservation;

        public void NotifyNewObservation(T obs)
        {
            NewObservation?.Invoke(this, new Common.Events.EventArgs<T>(obs));
        }

        /// <summary>
        /// Null observations are dropped. CurrentObservation is stored before NewObservation is
        /// raised, so handlers that read it see the new value. ProcessObservation runs only after
        /// the event handlers have returned.
        /// </summary>
        protected void OnObservation(object sender, T observation)
        {
            if (observation == null)
                return;
            CurrentObservation = observation;
            NotifyNewObservation(observation);
            ProcessObservation(observation);
        }

        /// <summary>
        /// Hook for subclasses; the base does nothing.
        /// </summary>
        protected virtual void ProcessObservation(T observation)
        {
        }

        /// <summary>
        /// Initialize and Cleanup forward to Load and Unload on the observer set up in the
        /// constructor.
        /// </summary>
        public override void Initialize()
        {
            observationObserver.Load();
        }

        public override void Cleanup()
        {
            observationObserver.Unload();
        }
    }



    internal static class QcObservationSourceFactory
    {
        /// <summary>
        /// Wraps a known source without reading any settings, so the constructor defaults apply.
        /// </summary>
        public static QcObservationSource CreatePositionSource(
            DataSource<Geographic2DObservation> dataSource)
        {
            return new Geographic2DObservationSource(dataSource);
        }

        /// <summary>
        /// An absent or empty Id gives the None source. An Id the service does not hold, or one of
        /// another observation type, also gives the None source.
        /// </summary>
        public static Geographic2DObservationSource CreatePositionSource(XElement element)
        {
            var sourceInfo = element.Element("DataSource");
            var sourceId = (Guid?) sourceInfo?.Attribute("Id") ?? Guid.Empty;
            var q = new Geographic2DObservationSource(sourceId == Guid.Empty
                ? DataSource<Geographic2DObservation>.None
                : (RealTimeObservationService.Instance.FirstOrDefault(i => i.Id == sourceId)
                as DataSource<Geographic2DObservation>) ?? DataSource<Geographic2DObservation>.None);
            // Settings are applied after the source is resolved. A missing DisplayName therefore
            // falls back to the full name of the resolved source, which is the None source when
            // the lookup failed.
            q.FromXElement(element);
            return q;
        }

        /// <summary>
        /// Rebuilds a saved property source with three lookups. The DataSource Id is matched
        /// against the real-time service, PropertyName against the public properties of the
        /// observation type, and UnitName against the units the converter lists for that property
        /// type. The Id, property and unit must all be present and known; First throws when a name
        /// has no match. The result gets a new Id, since none is read from the element.
        /// </summary>
        public static IObservationPropertySource CreateObservationPropertySource(XElement element)
        {
            var sourceInfo = element.Element("DataSource");
            var sourceId = (Guid) sourceInfo.Attribute("Id");
            var source = RealTimeObservationService.Instance.FirstOrDefault(i => i.Id == sourceId);

            var propertyName = (string) element.Element("PropertyName");
            var propertyInfo = source.ObservationType.GetProperties().First(i => i.Name == propertyName);

            var unitName = (string) element.Element("UnitName");
            var unit = UnitConverter.GetUnits(propertyInfo.PropertyType).First(i => i.Name == unitName);

            var q = CreateObservationPropertySource(Guid.NewGuid(), source, propertyInfo, unit);
            q.FromXElement(element);
            return q;
        }

        /// <summary>
        /// Closes ObservationPropertySource over the source's observation type and the property's
        /// type, then creates it with the four arguments in order. For example, a double property
        /// on observation type X yields ObservationPropertySource&lt;X, double&gt;. The as cast
        /// gives null if the created type does not implement IObservationPropertySource.
        /// </summary>
        public static IObservationPropertySource CreateObservationPropertySource(
            Guid id, DataSource dataSource, PropertyInfo propertyInfo, Unit unit)
        {
            var t = typeof(ObservationPropertySource<,>).MakeGenericType(dataSource.ObservationType,
                propertyInfo.PropertyType);
            return Activator.CreateInstance(t, id, dataSource, propertyInfo, unit)
                   as IObservationPropertySource;
        }
    }
}
