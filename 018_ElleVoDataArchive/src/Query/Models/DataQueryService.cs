/*
 * Keeps the app's data queries and selected database ids in memory and mirrors them to an XML file
 * in the local working project folder. Load empties both lists and then rebuilds them from the
 * file. Add, Remove and any Changed event raised by a held query write the whole file again.
 * Queries enter and leave only through HandleAdd and HandleRemove, which keep the Changed
 * subscription and the added and removed events in step with the list. Readers get array copies
 * taken under syncLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Diagnostics;
using System.ComponentModel.Composition;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;

namespace ElleVo.DataArchive.Query.Models
{
    [Export(typeof(IDataQueryService))]
    class DataQueryService : IDataQueryService, IDataQueryProvider, ISelectedDatabaseProvider
    {
        private const string DefaultFilename = "DataQueries.xml";

        /// <summary>
        /// Guards the queries list and the snapshot reads of both lists; the added and removed
        /// events are raised outside it.
        /// </summary>
        private object syncLock;
        private List<DataQuery> queries;
        private List<int> selectedDatabases;

        private DataQueryService()
        {
            syncLock = new object();

            queries = new List<DataQuery>();
            selectedDatabases = new List<int>();
        }


        #region Private functions

        /// <summary>
        /// Resolved on each access, so a change to the working project folder redirects the next
        /// save or load.
        /// </summary>
        private string ConfigFilePath
        {
            get => Path.Combine(Config.LocalWorkingProjectFolder, DefaultFilename);
        }

        /// <summary>
        /// Save the queries to xml
        /// </summary>
        /// <param name="filePath"></param>
        private void SaveConfig(string filePath = null)
        {
            // A null path means the default file, so Add, Remove and OnQueryChanged all write to
            // the same place.
            if (filePath == null)
                filePath = ConfigFilePath;

            try
            {
                XDocumentHelper.SaveDocument(filePath,
                  new XComment("4D Nav Queries"),
                  ToXElement("Queries"));
            }
            catch (Exception ex)
            {
                // Save failures are only traced, so callers such as Add still complete and the
                // in-memory queries stay as they are.
                Trace.WriteLine($"Failed to save queries file: {ex.Message}");
            }
        }

        /// <summary>
        /// Load the saved data queries from xml
        /// </summary>
        /// <param name="filePath"></param>
        private void LoadConfig(string filePath = null)
        {
            if (filePath == null)
                filePath = ConfigFilePath;

            try
            {
                // FromXElement is handed in as the callback that receives the root element.
                XDocumentHelper.LoadDocument(
                  filePath,
                  "Queries",
                  FromXElement);
            }
            catch (Exception ex)
            {
                // A missing or unreadable file only gets traced, so Load ends with both lists
                // empty.
                Trace.WriteLine($"Failed to load queries file: {ex.Message}");
            }
        }

        /// <summary>
        /// Converts a save state to xml
        /// </summary>
        /// <returns></returns>
        private XElement ToXElement(XName name)
        {
            // Query children come first, then one SelectedDbId per id. For example, two queries
            // and ids 3 and 7 give Queries Version="1.0" holding Query, Query, SelectedDbId 3 and
            // SelectedDbId 7.
            var element = new XElement(name,
                new XAttribute("Version", "1.0"));

            // queries
            if (queries.Any())
            {
                queries.ForEach(i => element.Add(i.ToXElement("Query")));
            }

            // data base ids
            if (selectedDatabases.Any())
            {
                selectedDatabases.ForEach(i => element.Add(new XElement("SelectedDbId", i)));
            }

            return element;
        }

        /// <summary>
        /// Load my data from xml
        /// </summary>
        /// <param name="element"></param>
        private void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Each Query element is wrapped on its own, so one bad entry is skipped while the rest
            // still load. HandleAdd is used rather than Add, so no save happens during loading,
            // but DataQueryAdded fires for every query that loads.
            foreach (var i in element.Elements("Query"))
            {
                try
                {
                    var s = new DataQuery(i);
                    if (s != null)
                        HandleAdd(s);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Failed to load query: {ex.Message}");
                }
            }

            foreach (var i in element.Elements("SelectedDbId"))
            {
                try
                {
                    // A value that isn't an integer throws here, and only that id is dropped.
                    var id = int.Parse(i.Value);
                    selectedDatabases.Add(id);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Failed to load db id: {ex.Message}");
                }
            }
        }

        #endregion

        #region Distributed Members

        /// <summary>
        /// Loads the data queries and the selected database ids from xml.
        /// </summary>
        public void Load()
        {
            // Clearing first keeps a reload from duplicating entries. It also removes the Changed
            // handlers from the old queries and raises DataQueryRemoved for each of them.
            Clear();
            ClearDataBaseIds();

            LoadConfig(ConfigFilePath);
        }

        /// <summary>
        /// Clear the data queries and the selected database ids.
        /// </summary>
        public void Unload()
        {
            Clear();
            ClearDataBaseIds();
        }

        #endregion

        #region IDataQueryProvider Members

        /// <summary>
        /// Gets the data queries in this app
        /// </summary>
        public IList<DataQuery> DataQueries
        {
            get
            {
                lock (syncLock)
                {
                    // The copy lets callers enumerate the queries while others add or remove them.
                    return queries.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the selected database ids in this app
        /// </summary>
        public IList<int> SelectedDatabases
        {
            get
            {
                lock (syncLock)
                {
                    return selectedDatabases.ToArray();
                }
            }
        }

        /// <summary>
        /// Clears all the selected databases
        /// </summary>
        public void ClearDatabases()
        {
            // This does not write the file. The ids reach disk only on the next save that Add,
            // Remove or a query change triggers.
            selectedDatabases.Clear();
        }

        /// <summary>
        /// Adds a new database to the selected databases
        /// </summary>
        /// <param name="dbId"></param>
        public void AddDatabase(int dbId)
        {
            selectedDatabases.Add(dbId);
        }



        #endregion

        #region IManageableDataQuery

        public event EventHandler<EventArgs<DataQuery>> DataQueryAdded;
        public event EventHandler<EventArgs<DataQuery>> DataQueryRemoved;

        // add no save
        private bool HandleAdd(DataQuery query)
        {
            if (query == null)
                return false;

            // Subscribing here means any later edit to this query rewrites the whole file through
            // OnQueryChanged.
            query.Changed += OnQueryChanged;

            lock (syncLock)
            {
                queries.Add(query);
            }

            NotifyQueryAdded(query);
            return true;
        }

        /// <summary>
        /// Add the query and save the queries
        /// </summary>
        /// <param name="query"></param>
        public void Add(DataQuery query)
        {
            if (HandleAdd(query))
                SaveConfig();
        }

        // remove no save
        private bool HandleRemove(DataQuery query)
        {
            if (query == null)
                return false;

            // Unsubscribing keeps a removed query from triggering saves. This method returns true
            // and raises DataQueryRemoved for any non-null query, whether or not it was in the
            // list.
            query.Changed -= OnQueryChanged;

            lock (syncLock)
            {
                queries.Remove(query);
            }

            NotifyQueryRemoved(query);

            return true;
        }

        /// <summary>
        /// Remove the query and save the config if successful
        /// </summary>
        /// <param name="query"></param>
        public void Remove(DataQuery query)
        {
            if (HandleRemove(query))
                SaveConfig();
        }

        /// <summary>
        /// Clear the data queries
        /// </summary>
        private void Clear()
        {
            // With no queries there is nothing to remove and no events are raised.
            if (!queries.Any()) return;

            try
            {
                List<DataQuery> qs = new List<DataQuery>();
                lock (syncLock)
                {
                    // HandleRemove changes queries itself, so the loop runs over this copy;
                    // iterating the live list would throw once it is modified.
                    qs = queries.ToList();
                }

                qs.ForEach(l => HandleRemove(l));
            }
            catch { }
        }

        private void ClearDataBaseIds()
        {
            selectedDatabases.Clear();
        }

        #endregion

        #region Notifications

        private void NotifyQueryAdded(DataQuery query)
        {
            DataQueryAdded?.Invoke(this, new EventArgs<DataQuery>(query));
        }

        private void NotifyQueryRemoved(DataQuery query)
        {
            DataQueryRemoved?.Invoke(this, new EventArgs<DataQuery>(query));
        }

        #endregion

        #region Event Handlers

        // save the config on data query changes
        private void OnQueryChanged(object sender, EventArgs e)
        {
            // Each change event causes a full rewrite of the file, including the selected database
            // ids.
            SaveConfig();
        }

        #endregion
    }
}
