/*
 * Builds and holds a pipeline that turns a property of an observation into display output. The
 * property source feeds a unit-to-unit converter, and that converter's result feeds both a string
 * formatter and a double-valued converter. FormatChainFactory assembles the chain either from XML
 * child elements or from a DataMonitorConfigItem, in each case wiring every stage to the one
 * before it. FormatChain exposes CurrentString and CurrentValue from the end stages, and its
 * Initialize and Cleanup walk the stages in upstream order and then in reverse.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using System;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public static class FormatChainFactory
    {
        public static FormatChain Create(XElement element)
        {
            var displayName = element.GetAttributeValue("DisplayName");
            // Each stage is created from its own named child element and receives the previous
            // stage as its input, so these calls must stay in this order.
            var propertySource = ObservationSourceFactory.Create(element.Element("DataProvider"));
            var unitConverter = UnitToUnitConverterFactory.Create(element.Element("UnitConverter"), propertySource);
            var formatter = UnitToStringFormatterFactory.Create(element.Element("Formatter"), unitConverter);
            var valueConverter = UnitToValueFactory.Create(element.Element("ValueConverter"), unitConverter);
            return new FormatChain(displayName, propertySource, unitConverter, formatter, valueConverter);
        }

        public static FormatChain Create(DataMonitorConfigItem configItem)
        {
            // Every stage gets a fresh Guid, so two chains built from the same config item have
            // distinct stage ids.
            var propertySource = ObservationSourceFactory.Create(Guid.NewGuid(),
                configItem.DataSource, configItem.PropertyInfo);

            var unitConverter = UnitToUnitConverterFactory.Create(Guid.NewGuid(), propertySource, configItem.Unit);
            var formatter = UnitToStringFormatterFactory.Create(Guid.NewGuid(), unitConverter, configItem.Format);
            var valueConverter = UnitToValueFactory.Create(Guid.NewGuid(), unitConverter);
            return new FormatChain(configItem.DisplayName, propertySource, unitConverter, formatter, valueConverter);
        }

    }

    /// <summary>
    /// In addition to providing the observation source, it holds the converters.  
    /// Three types of converters are supported.
    /// Unit -> Unit.  Example from kn to m/s
    /// Unit -> string.  Based on units and desired precision, format the string to be displayed
    /// Unit -> double.  Needed for gauges, charts, etc.
    /// </summary>
    public class FormatChain : IStringData, IDoubleData
    {
        public FormatChain(string displayName, IObservationPropertySource propertySource, IUnitToUnitConverter unitConverter, IUnitToStringFormatter formatter, IUnitToValue valueConverter)
        {
            DisplayName = displayName;
            PropertySource = propertySource;
            UnitConverter = unitConverter;
            Formatter = formatter;
            UnitValueConverter = valueConverter;
        }

        public XElement ToXElement(XName name)
        {
            // Writes the display name, then the source, unit converter and formatter under the
            // element names that the XML Create reads back.
            XElement formatChain = new XElement(name,
                new XAttribute("DisplayName", DisplayName));
            formatChain.Add(PropertySource.ToXElement("DataProvider"));
            formatChain.Add(UnitConverter.ToXElement("UnitConverter"));
            formatChain.Add(Formatter.ToXElement("Formatter"));
            return formatChain;
        }

        public Guid Id { get ; set ; }
        public string DisplayName { get; set; }
        public IObservationPropertySource PropertySource { get; set; }
        public IUnitToUnitConverter UnitConverter { get; set; }
        public IUnitToStringFormatter Formatter { get; set; }
        public IUnitToValue UnitValueConverter { get; set; }

        public void Initialize()
        {
            // Stages are initialized from the source toward the outputs; Cleanup reverses this so
            // no stage is torn down before the stages that read from it.
            PropertySource.Initialize();
            UnitConverter.Initialize();
            Formatter.Initialize();
            UnitValueConverter.Initialize();
        }

        public void Cleanup()
        {
            UnitValueConverter.Cleanup();
            Formatter.Cleanup();
            UnitConverter.Cleanup();
            PropertySource.Cleanup();
        }

        public string CurrentString
        {
            // Both getters read the end stages directly; nothing is cached here.
            get { return Formatter.CurrentString; }
        }

        public double CurrentValue
        {
            get { return UnitValueConverter.CurrentValue; }
        }
    }

}
