/*
 * Keeps the project's list of scheduled queries and mirrors it to an XML file. Add and Remove
 * change the in-memory list, write the whole list back through SaveConfig, and then raise Added or
 * Removed so that listeners can follow. LoadConfig disposes and drops the current schedules before
 * rebuilding them from the file, each one wired to the shared database service and to this
 * service. StartSchedules calls Start on each schedule held at that moment, so it belongs after
 * LoadConfig. Save and load failures are written to the trace and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.DataArchive.Interfaces;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// The project's scheduled queries, kept in QuerySchedules.xml in the project folder.
    /// </summary>
    internal class QuerySchedulerService : IQuerySchedulerService
    {
        private const string DefaultFilename = "QuerySchedules.xml";
        private readonly IQueryableDatabaseService databaseService;
        private readonly List<QuerySchedule> items = new List<QuerySchedule>();

        public QuerySchedulerService(IQueryableDatabaseService databaseService, string configFilePath = null)
        {
            this.databaseService = databaseService;
            ConfigFilePath = configFilePath;
        }

        public string ConfigFilePath { get; }

        /// <summary>
        /// When no path was given, the file sits in the working project folder, and that folder is
        /// read again on each use.
        /// </summary>
        private string FilePath => ConfigFilePath ?? Path.Combine(Config.LocalWorkingProjectFolder, DefaultFilename);

        public IReadOnlyList<QuerySchedule> Items => items;

        public event EventHandler<EventArgs<QuerySchedule>> Added;
        public event EventHandler<EventArgs<QuerySchedule>> Removed;

        public QuerySchedule CreateNewitem()
        {
            return new QuerySchedule(databaseService, this, new QueryScheduleConfig());
        }

        public void Add(QuerySchedule item)
        {
            items.Add(item);
            SaveConfig();
            Added?.Invoke(this, new EventArgs<QuerySchedule>(item));
        }

        public void Remove(QuerySchedule item)
        {
            // A schedule that is not in the list is ignored: it is not disposed, the file is not
            // saved and no event is raised.
            if (!items.Remove(item))
                return;
            // Disposal comes before the save and the event, so Removed handlers receive a schedule
            // that is already disposed.
            item.Dispose();
            SaveConfig();
            Removed?.Invoke(this, new EventArgs<QuerySchedule>(item));
        }

        public Task StartSchedules()
        {
            items.ForEach(i => i.Start());
            return Task.CompletedTask;
        }

        public void SaveConfig()
        {
            try
            {
                // The whole list is rewritten each time, with one QuerySchedule element per
                // schedule under a QuerySchedules root.
                XDocumentHelper.SaveDocument(FilePath, null,
                    new XElement("QuerySchedules", items.Select(i => i.Config.ToXElement("QuerySchedule"))));
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save query schedules: {ex.Message}");
            }
        }

        public void LoadConfig()
        {
            // The old instances are disposed before the list is cleared, so a reload does not
            // leave them behind undisposed.
            items.ForEach(i => i.Dispose());
            items.Clear();
            // With no file the list stays empty.
            if (!File.Exists(FilePath))
                return;
            try
            {
                // Each QuerySchedule child becomes a new schedule. The root name checked here is
                // the one SaveConfig writes.
                XDocumentHelper.LoadDocument(FilePath, "QuerySchedules", element =>
                    items.AddRange(element.Elements("QuerySchedule").Select(e => new QuerySchedule(databaseService, this, new QueryScheduleConfig(e)))));
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to load query schedules: {ex.Message}");
            }
        }
    }
}
