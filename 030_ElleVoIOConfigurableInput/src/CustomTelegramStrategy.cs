using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableInput
{
    /// <summary>
    /// One telegram layout of a configurable input: its import settings split a received line into
    /// fields, and each field (or group of fields, such as latitude and longitude) is published
    /// through its own child data source. A compound observation groups the tagged results of one
    /// line.
    /// </summary>
    public class CustomTelegramStrategy : DataSentenceStrategy
    {
        private readonly Type dataSentenceType;
        private Dictionary<DataSource, List<Guid>> dataSourceDictionary = new Dictionary<DataSource, List<Guid>>();
        private DataSource<CompoundObservation> compoundDataSource;

        public CustomTelegramStrategy(IUniqueName parent, string name, Type dataSentenceType)
            : base(parent, name, dataSentenceType)
        {
            this.dataSentenceType = dataSentenceType;
            TelegramImportSettings = new ImportSettings { Name = name };
            UpdateDataSource();
        }

        public ImportSettings TelegramImportSettings { get; private set; }

        /// <summary>
        /// The projected system that easting/northing fields are given in.
        /// </summary>
        public IProjectedCrs InputCrs { get; set; }

        /// <summary>
        /// A telegram with a line prefix only takes lines that start with it; without one it takes
        /// every line.
        /// </summary>
        public bool Accepts(string line)
        {
            if (line == null)
            {
                return false;
            }

            if (TelegramImportSettings.HasLinePrefix && !string.IsNullOrEmpty(TelegramImportSettings.LinePrefix))
            {
                return line.StartsWith(TelegramImportSettings.LinePrefix, StringComparison.Ordinal);
            }

            return true;
        }

        /// <summary>
        /// Parses the line into a CustomTelegram and publishes it with the observations of its
        /// fields. Returns false when the line gives no fields.
        /// </summary>
        public bool Decode(TimeSpan systemTime, string line)
        {
            var telegram = new CustomTelegram(systemTime, line, TelegramImportSettings);
            if (telegram.ParsedData == null || telegram.ParsedData.Count == 0)
            {
                return false;
            }

            NotifyNewDataSentence(telegram);
            ObservationHelpers.PublishCustomData(systemTime, telegram.ParsedData, DataSource, dataSourceDictionary, compoundDataSource);
            return true;
        }

        /// <summary>
        /// Rebuilds the child data sources from the current field definitions and input CRS.
        /// </summary>
        public void UpdateDataSource()
        {
            if (DataSource == null)
            {
                return;
            }

            foreach (var child in DataSource.Children.ToList())
            {
                DataSource.RemoveChild(child);
            }

            dataSourceDictionary = ObservationHelpers.GetDataSourcesFromFieldDefinitions(TelegramImportSettings.FieldDefinitions, this, InputCrs);
            foreach (var child in dataSourceDictionary.Keys)
            {
                DataSource.AddChild(child);
            }

            compoundDataSource = (DataSource<CompoundObservation>)DataSourceFactory.CreateForObservationType(typeof(CompoundObservation), this);
            DataSource.AddChild(compoundDataSource);
        }

        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Name", Name),
                TelegramImportSettings.ToXElement("ImportSettings"));
            if (InputCrs != null)
            {
                element.Add(new XElement("InputCrsCode", InputCrs.CrsCode));
            }
            return element;
        }

        /// <summary>
        /// Reads what ToXElement writes. An unknown CRS code leaves no input CRS.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            var settingsElement = xElement.Element("ImportSettings");
            if (settingsElement != null)
            {
                TelegramImportSettings = new ImportSettings(settingsElement);
            }

            var crsCode = (int?)xElement.Element("InputCrsCode");
            InputCrs = crsCode.HasValue
                ? Geodesy.Instance.ProjectedSystems.FirstOrDefault(i => i.CrsCode == crsCode.Value)
                : null;

            UpdateDataSource();
        }
    }
}
