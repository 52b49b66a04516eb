/*
 * Holds the display range and the selected range for one named data time selector, together with
 * the time periods it was given, and stores the four range times in an XML file kept for each
 * selector. The constructor loads that file straight away, so the properties start from saved
 * values where the load supplies them. ToXElement writes the four times as UTC, and FromXElement
 * reads them back and marks them as UTC.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.DataTimeSelection
{
    public class DataTimeSelectorModel : IDataTimeSelectorModel
    {
        private readonly string selectorName;
        private readonly List<TimePeriod> _timePeriods;

        public DataTimeSelectorModel(List<TimePeriod> timePeriods, string selectorName)
        {
            _timePeriods = timePeriods;
            this.selectorName = selectorName;
            // LoadConfig has to come after selectorName is set, because ConfigFilePath builds the
            // file name from it.
            LoadConfig();
        }

        public List<TimePeriod> GetSessions() => _timePeriods;
        private DateTime displayStart;
        public DateTime DisplayStart { get => displayStart; set => displayStart = value; }
        public DateTime DisplayEnd { get; set; }
        public DateTime SelectedStart { get; set; }
        public DateTime SelectedEnd { get; set; }

        /// <summary>
        /// For example, a selectorName of "Main" gives "Main-RawDataTimeSelector.xml" inside the
        /// local project config folder.
        /// </summary>
        private string ConfigFilePath => Path.Combine(Config.LocalConfigProjectFolder, selectorName + "-RawDataTimeSelector.xml");

        private void SaveConfig(string filePath = null)
        {
            if (filePath == null) filePath = ConfigFilePath;

            XDocumentHelper.SaveDocument(filePath,
                comment: new XComment("4D Nav Data Source Selector"),
                element: ToXElement("DataSourceSelector"));
        }

        private void LoadConfig(string filePath = null)
        {
            if (filePath == null) filePath = ConfigFilePath;

            // The root name must match the "DataSourceSelector" element that SaveConfig writes, or
            // the saved file will not round-trip.
            XDocumentHelper.LoadDocument(filePath,
                rootNames: "DataSourceSelector",
                setFromElement: FromXElement);
        }

        private XElement ToXElement(XName name)
        {
            // ToUniversalTime treats Unspecified-kind values as local time, so every stored value
            // is UTC.
            var xml = new XElement(name,
               new XElement("DisplayStart",  DisplayStart.ToUniversalTime()),
               new XElement("DisplayEnd",  DisplayEnd.ToUniversalTime()),
               new XElement("SelectedStart",  SelectedStart.ToUniversalTime()),
               new XElement("SelectedEnd",  SelectedEnd.ToUniversalTime()));

            return xml;
        }

        private void FromXElement(XElement element)
        {
            if (element == null) return;

            // The explicit XElement-to-DateTime cast throws if the child element is missing.
            // SpecifyKind labels the parsed value as UTC without shifting its clock time, to match
            // how ToXElement wrote it.
            DisplayStart = DateTime.SpecifyKind((DateTime)element.Element("DisplayStart"), DateTimeKind.Utc);
            DisplayEnd = DateTime.SpecifyKind((DateTime)element.Element("DisplayEnd"), DateTimeKind.Utc);
            SelectedStart = DateTime.SpecifyKind((DateTime)element.Element("SelectedStart"), DateTimeKind.Utc);
            SelectedEnd = DateTime.SpecifyKind((DateTime)element.Element("SelectedEnd"), DateTimeKind.Utc);
        }
    }
}
