namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.Xml.Linq;

    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;

    /// <summary>
    /// Configuration for an observation data provider
    /// </summary>
    /// <typeparam name="TObs">Type of observation this provides</typeparam>
    /// <typeparam name="TValue1">Type of value 1</typeparam>
    /// <typeparam name="TValue2">Type of value 2</typeparam>
    /// <typeparam name="TValue3">Type of value 3</typeparam>
    public partial class ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> : IEquatable<ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3>>
        where TObs : Observation
        where TValue1 : struct, IUnit<TValue1>
        where TValue2 : struct, IUnit<TValue2>
        where TValue3 : struct, IUnit<TValue3>
    {
        /// <summary>
        /// Three independent parsers, one per value type; a null result keeps the current value.
        /// </summary>
        private readonly Func<XElement, TValue1?> value1FromXElementFunc;
        private readonly Func<XElement, TValue2?> value2FromXElementFunc;
        private readonly Func<XElement, TValue3?> value3FromXElementFunc;

        /// <summary>
        /// Construct instance
        /// </summary>
        /// <param name="value1FromXElementFunc">Function to extract the value from XElement for value 1</param>
        /// <param name="value2FromXElementFunc">Function to extract the value from XElement for value 2</param>
        /// <param name="value3FromXElementFunc">Function to extract the value from XElement for value 3</param>
        public ObservationDataProviderEx3Config(
            Func<XElement, TValue1?> value1FromXElementFunc,
            Func<XElement, TValue2?> value2FromXElementFunc,
            Func<XElement, TValue3?> value3FromXElementFunc)
        {
            this.value1FromXElementFunc = value1FromXElementFunc;
            this.value2FromXElementFunc = value2FromXElementFunc;
            this.value3FromXElementFunc = value3FromXElementFunc;
            // Same defaults as the two-value config: live source, 10 s age limit, scale 1, default
            // offsets and constants.
            SourceType = ObservationDataProviderSourceType.Observation;
            DataSourceId = Guid.Empty;
            MaxAge = TimeSpan.FromSeconds(10);
            ConstantValue1 = default;
            ScaleFactor1 = 1.0;
            CMinusO1 = default;
            ConstantValue2 = default;
            ScaleFactor2 = 1.0;
            CMinusO2 = default;
            ConstantValue3 = default;
            ScaleFactor3 = 1.0;
            CMinusO3 = default;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">Instance to copy</param>
        public ObservationDataProviderEx3Config(ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> other)
        {
            value1FromXElementFunc = other.value1FromXElementFunc;
            value2FromXElementFunc = other.value2FromXElementFunc;
            value3FromXElementFunc = other.value3FromXElementFunc;
            SourceType = other.SourceType;
            DataSourceId = other.DataSourceId;
            MaxAge = other.MaxAge;
            ConstantValue1 = other.ConstantValue1;
            ScaleFactor1 = other.ScaleFactor1;
            CMinusO1 = other.CMinusO1;
            ConstantValue2 = other.ConstantValue2;
            ScaleFactor2 = other.ScaleFactor2;
            CMinusO2 = other.CMinusO2;
            ConstantValue3 = other.ConstantValue3;
            ScaleFactor3 = other.ScaleFactor3;
            CMinusO3 = other.CMinusO3;
        }

        /// <summary>
        /// Converts to XML
        /// </summary>
        /// <param name="name">Name of the config element</param>
        /// <returns>Config serialized in XML</returns>
        public XElement ToXElement(XName name)
        {
            // Names written here must match those read in FromXElement so a saved config loads
            // back.
            return new XElement(name,
                new XElement("SourceType", SourceType),
                new XElement("DataSourceId", DataSourceId),
                new XElement("MaxAge", MaxAge),
                ConstantValue1.ToXElement("ConstantValue1"),
                new XElement("ScaleFactor1", ScaleFactor1),
                CMinusO1.ToXElement("CMinusO1"),
                ConstantValue2.ToXElement("ConstantValue2"),
                new XElement("ScaleFactor2", ScaleFactor2),
                CMinusO2.ToXElement("CMinusO2"),
                ConstantValue3.ToXElement("ConstantValue3"),
                new XElement("ScaleFactor3", ScaleFactor3),
                CMinusO3.ToXElement("CMinusO3")
            );
        }

        /// <summary>
        /// Updates the config from an XML element.  Elements that are not present are not updated.
        /// </summary>
        /// <param name="element">XML element to parse</param>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // Missing elements leave the current settings, so a two-value XML read here keeps
            // value 3 untouched.
            SourceType = element.GetElementValue("SourceType", SourceType);
            DataSourceId = (Guid?)element.Element("DataSourceId") ?? DataSourceId;
            MaxAge = (TimeSpan?)element.Element("MaxAge") ?? MaxAge;
            // The parsers receive null for absent elements and must return null then.
            ConstantValue1 = value1FromXElementFunc(element.Element("ConstantValue1")) ?? ConstantValue1;
            ScaleFactor1 = (double?)element.Element("ScaleFactor1") ?? ScaleFactor1;
            CMinusO1 = value1FromXElementFunc(element.Element("CMinusO1")) ?? CMinusO1;
            ConstantValue2 = value2FromXElementFunc(element.Element("ConstantValue2")) ?? ConstantValue2;
            ScaleFactor2 = (double?)element.Element("ScaleFactor2") ?? ScaleFactor2;
            CMinusO2 = value2FromXElementFunc(element.Element("CMinusO2")) ?? CMinusO2;
            ConstantValue3 = value3FromXElementFunc(element.Element("ConstantValue3")) ?? ConstantValue3;
            ScaleFactor3 = (double?)element.Element("ScaleFactor3") ?? ScaleFactor3;
            CMinusO3 = value3FromXElementFunc(element.Element("CMinusO3")) ?? CMinusO3;
        }

        /// <summary>
        /// Type of source
        /// </summary>
        public ObservationDataProviderSourceType SourceType { get; set; }

        /// <summary>
        /// Data source Guid
        /// </summary>
        public Guid DataSourceId { get; set; }

        /// <summary>
        /// Constant value 1
        /// </summary>
        public TValue1 ConstantValue1 { get; set; }

        /// <summary>
        /// Maximum age of an observation value
        /// </summary>
        public TimeSpan MaxAge { get; set; }

        /// <summary>
        /// Value 1 Scale factor to be multiplied with data from source
        /// </summary>
        public double ScaleFactor1 { get; set; }

        /// <summary>
        /// Value 1 Offset to be added to data after scale factor is applied
        /// </summary>
        public TValue1 CMinusO1 { get; set; }

        /// <summary>
        /// Constant value 2
        /// </summary>
        public TValue2 ConstantValue2 { get; set; }

        /// <summary>
        /// Value 2 Scale factor to be multiplied with data from source
        /// </summary>
        public double ScaleFactor2 { get; set; }

        /// <summary>
        /// Value 2 Offset to be added to data after scale factor is applied
        /// </summary>
        public TValue2 CMinusO2 { get; set; }

        /// <summary>
        /// Constant value 3
        /// </summary>
        public TValue3 ConstantValue3 { get; set; }

        /// <summary>
        /// Value 3 Scale factor to be multiplied with data from source
        /// </summary>
        public double ScaleFactor3 { get; set; }

        /// <summary>
        /// Value 3 Offset to be added to data after scale factor is applied
        /// </summary>
        public TValue3 CMinusO3 { get; set; }
    }
}
