/*
 * Keeps a data source selector's time window and chosen data source ids for the quick fix feature,
 * and offers the given sessions as the selectable time periods. The constructor stores the
 * sessions and name and then loads this selector's XML file, so the four time properties and
 * SelectedDataSourceIds start from saved values. Save replaces the id list and writes everything
 * back to the same file. Times are converted to UTC on writing and marked as UTC on reading.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.QuickFix.Models
{
    internal class OnDemandDataSourceSelectorModel : IDataSourceSelectorModel
    {
        private readonly string selectorName;
        /// <summary>
        /// Enumerated anew on every GetSessions call; the reference is kept as given.
        /// </summary>
        private readonly IEnumerable<Session> sessions;

        public OnDemandDataSourceSelectorModel(IEnumerable<Session> sessions, string selectorName)
        {
            this.selectorName = selectorName;
            this.sessions = sessions;

            // Runs last because ConfigFilePath needs selectorName to be set.
            LoadConfig();
        }

        /// <summary>
        /// One file per selector name in the local project config folder; for the name "Main" the
        /// file is "Main-QuickFixDataSourceSelector.xml".
        /// </summary>
        private string ConfigFilePath => Path.Combine(Config.LocalConfigProjectFolder, $"{selectorName}-QuickFixDataSourceSelector.xml");

        private void SaveConfig(string filePath = null)
        {
            if (filePath == null)
                filePath = ConfigFilePath;
            // The root is named "DataSourceSelector", the same name LoadConfig asks for.
            XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Data Source Quick Fix Selector"), ToXElement("DataSourceSelector"));
        }

        private void LoadConfig(string filePath = null)
        {
            if (filePath == null)
                filePath = ConfigFilePath;
            // FromXElement returns without changes when it is given null.
            XDocumentHelper.LoadDocument(filePath, "DataSourceSelector", FromXElement);
        }

        private XElement ToXElement(XName name)
        {
            XElement element = new XElement(name,
                new XElement("DisplayStart", DisplayStart.ToUniversalTime()),
                new XElement("DisplayEnd", DisplayEnd.ToUniversalTime()),
                new XElement("SelectedStart", SelectedStart.ToUniversalTime()),
                new XElement("SelectedEnd", SelectedEnd.ToUniversalTime())
            );

            // A null list writes no SelectedDataSources element, and FromXElement then leaves the
            // list null.
            if (SelectedDataSourceIds != null)
            {
                var dataSourcesElement = new XElement("SelectedDataSources");
                SelectedDataSourceIds.ForEach(ds =>
                    dataSourcesElement.Add(new XElement("DataSource", new XAttribute("Id", ds))));
                element.Add(dataSourcesElement);
            }

            return element;
        }

        private void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // The explicit DateTime conversion throws when the element is missing, so all four
            // times must be present; SpecifyKind marks the value as Utc without shifting its clock
            // time.
            DisplayStart = DateTime.SpecifyKind((DateTime) element.Element("DisplayStart"), DateTimeKind.Utc);
            DisplayEnd = DateTime.SpecifyKind((DateTime) element.Element("DisplayEnd"), DateTimeKind.Utc);
            SelectedStart = DateTime.SpecifyKind((DateTime) element.Element("SelectedStart"), DateTimeKind.Utc);
            SelectedEnd = DateTime.SpecifyKind((DateTime) element.Element("SelectedEnd"), DateTimeKind.Utc);

            var selectedDataSourcesElement = element.Element("SelectedDataSources");
            if (selectedDataSourcesElement != null)
            {
                var selectedDataSourcesElements = selectedDataSourcesElement.Elements("DataSource");
                // An empty SelectedDataSources element leaves SelectedDataSourceIds unchanged.
                if (selectedDataSourcesElements.Any())
                {
                    SelectedDataSourceIds = new List<Guid>();
                    foreach (var dataSourceElement in selectedDataSourcesElements)
                    {
                        SelectedDataSourceIds.Add((Guid) dataSourceElement.Attribute("Id"));
                    }
                }
            }
        }

        public DateTime DisplayStart { get; set; }
        public DateTime DisplayEnd { get; set; }
        public DateTime SelectedStart { get; set; }
        public DateTime SelectedEnd { get; set; }
        /// <summary>
        /// Null until a saved non-empty id list is loaded or Save is called.
        /// </summary>
        public List<Guid> SelectedDataSourceIds { get; private set; }

        public List<TimePeriod> GetSessions()
        {
            var timePeriods = new List<TimePeriod>();

            foreach (var session in sessions)
            {
                // Session times are marked as Utc, not converted, which matches the kind of the
                // loaded times.
                var timePeriod = new TimePeriod(DateTime.SpecifyKind(session.UtcStartTime, DateTimeKind.Utc), DateTime.SpecifyKind(session.UtcEndTime, DateTimeKind.Utc), session.Description, null);
                timePeriods.Add(timePeriod);
            }

            return timePeriods;
        }

        /// <summary>
        /// A quick fix session is one fix, so a source's periods are the sessions themselves; null
        /// when cancelled, as in the archive selector.
        /// </summary>
        public System.Threading.Tasks.Task<List<TimePeriod>> GetTimePeriodsAsync(
            HierarchyBuilder<DataSource>.Item dataSourceItem, TimeSpan minimumInterval, System.Threading.CancellationToken cancellationToken)
        {
            // The item and interval are not used and the task is already complete; cancellation is
            // checked once, before the list is built.
            return System.Threading.Tasks.Task.FromResult(cancellationToken.IsCancellationRequested ? null : GetSessions());
        }

        public void Save(IEnumerable<Guid> selectedDataSourceIds)
        {
            // The ids are copied into a new list, so later changes to the caller's sequence don't
            // change what is held or saved.
            SelectedDataSourceIds = new List<Guid>(selectedDataSourceIds);
            SaveConfig();
        }
    }
}
