/*
 * Keeps the in-memory list of survey lines and saves it to an XML file in the local working
 * project folder. Every add, remove or change to a line rewrites the whole file, while loading and
 * clearing go through handlers that do not save. Adding a line subscribes to its change events,
 * and removing it unsubscribes. Added and removed events are raised on the application dispatcher.
 * Copying creates a new line with a new Guid and a name that does not clash with existing ones,
 * and can fill in extra nodes along the chosen path.
 */
using ElleVo.SurveyLines.LocalizedResources;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Routes;
using ElleVo.Geodetics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ElleVo.SurveyLines.Models;
using System.ComponentModel.Composition;
using ElleVo.Common.Events;

namespace ElleVo.SurveyLines
{
    [Export(typeof(ISurveyLineService))]
    public class SurveyLineService : ISurveyLineService, ISurveyLineProvider
    {

        private const string DefaultFilename = "SurveyLines.xml";


        #region object life cycle

        /// <summary>
        /// Guards the surveyLines list wherever it is changed or snapshotted.
        /// </summary>
        private object syncLock;

        // Private collections.
        private List<SurveyLine> surveyLines;


        private SurveyLineService()
        {
            syncLock = new object();
            surveyLines = new List<SurveyLine>();
        }

        /// <summary>
        /// Recomputed on each use, so a change of working project folder changes where the file is
        /// saved and read.
        /// </summary>
        private string ConfigFilePath => Path.Combine(Config.LocalWorkingProjectFolder, DefaultFilename);

        #endregion


        #region Config Files

        /// <summary>
        /// A null path means the default config file. Failures are only traced, so a failed save
        /// never interrupts the add, remove or change that triggered it.
        /// </summary>
        private void SaveConfig(string filePath = null)
        {

            if (filePath == null)
            {
                filePath = ConfigFilePath;
            }

            try
            {

                // The root name "SurveyLines" must match the name that LoadConfig asks for.
                XDocumentHelper.SaveDocument(filePath, new XComment($"Northwind Survey Lines"), ToXElement("SurveyLines"));

            }
            catch (Exception e)
            {

                Trace.WriteLine($"Failed to save survey lines file: {e.Message}");
            }

        }

        /// <summary>
        /// Each SurveyLines root found is handed to FromXElement. Any failure is traced and leaves
        /// whatever was already loaded in place.
        /// </summary>
        private void LoadConfig(string filePath = null)
        {

            if (filePath == null)
            {
                filePath = ConfigFilePath;
            }

            try
            {

                XDocumentHelper.LoadDocument(filePath, "SurveyLines", new Action<XElement>(FromXElement));

            }
            catch (Exception e)
            {
                Trace.WriteLine($"Failed to load survey lines file: {e.Message}");
            }

        }

        /// <summary>
        /// An empty list still produces a root with only the Version attribute. Lines are written
        /// as SurveyLine children in list order.
        /// </summary>
        private XElement ToXElement(XName name)
        {

            XElement element = new XElement(name, new XAttribute("Version", "1.0"));

            if(surveyLines.Any())
                surveyLines.ForEach(i => element.Add(i.ToXElement("SurveyLine")));

            return element;
        }
        /// <summary>
        /// Each child is parsed separately, so a bad entry is traced and skipped while the others
        /// still load. HandleAdd is used instead of Add so that loading does not rewrite the file
        /// once per line.
        /// </summary>
        private void FromXElement(XElement element)
        {

            if (element == null)
                return;

            foreach(XElement xlayer in element.Elements("SurveyLine"))
            {

                try
                {

                    SurveyLine layer = new SurveyLine(xlayer);
                    if(layer != null)
                    {
                        HandleAdd(layer);
                    }

                }
                catch (Exception e)
                {

                    Trace.WriteLine($"Failed to load survey line: {e.Message}");
                }

            }

        }

        #endregion



        /// <summary>
        /// Clearing first stops a reload from duplicating lines. Each removed line raises
        /// SurveyLineRemoved before the file is read again.
        /// </summary>
        public void Load()
        {
            Clear();
            LoadConfig(ConfigFilePath);
        }

        /// <summary>
        /// Clears without saving, so the file on disk keeps the lines.
        /// </summary>
        public void Unload()
        {
            Clear();
        }

        public IList<SurveyLine> SurveyLines
        {
            get
            {
                lock (syncLock)
                {
                    // Returns an array copy so callers can iterate while the list changes. Because
                    // it is an array, Add or Remove on the result throws NotSupportedException.
                    return surveyLines.ToArray();
                }
            }
        }

        /// <summary>
        /// Changes to the line itself and to its Graphics both lead to a full save. This must stay
        /// paired with RemoveEventHandlers so that removed lines stop triggering saves.
        /// </summary>
        private void AddEventHandlers(SurveyLine surveyLine)
        {
            surveyLine.Changed += OnSurveyLineChanged;
            surveyLine.Graphics.Changed += OnSurveyLineChanged;
        }

        private void RemoveEventHandlers(SurveyLine surveyLine)
        {
            surveyLine.Changed -= OnSurveyLineChanged;
            surveyLine.Graphics.Changed -= OnSurveyLineChanged;
        }

        /// <summary>
        /// Returns false only for null. There is no duplicate check, and subscribing and notifying
        /// happen outside the lock.
        /// </summary>
        private bool HandleAdd(SurveyLine surveyLine)
        {
            if (surveyLine != null)
            {
                lock(syncLock)
                {
                    surveyLines.Add(surveyLine);
                }
                AddEventHandlers(surveyLine);
                NotifySurveyLineAdded(surveyLine);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The file is saved only when a line was actually added.
        /// </summary>
        public void Add(SurveyLine surveyLine)
        {
            if (HandleAdd(surveyLine))
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// Unsubscribes before removing the line from the list. Any non-null line returns true and
        /// raises SurveyLineRemoved.
        /// </summary>
        private bool HandleRemove(SurveyLine surveyLine)
        {
            if (surveyLine != null)
            {
                RemoveEventHandlers(surveyLine);
                lock (syncLock)
                {
                    surveyLines.Remove(surveyLine);
                }
                NotifySurveyLineRemoved(surveyLine);
                return true;
            }
            return false;
        }

        public void Remove(SurveyLine surveyLine)
        {
            if (HandleRemove(surveyLine))
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// Removes a snapshot taken under the lock, one line at a time through HandleRemove, so
        /// each line is unsubscribed and announced. Nothing is saved here.
        /// </summary>
        private void Clear()
        {
            if (!surveyLines.Any())  return;

            try
            {
                List<SurveyLine> items = new List<SurveyLine>();
                lock (syncLock)
                {
                    items = surveyLines.ToList();
                }
                items.ForEach(l => HandleRemove(l));
            }
            catch
            {

            }

        }

        #region Events

        public event EventHandler<Common.Events.EventArgs<SurveyLine>> SurveyLineAdded;
        public event EventHandler<Common.Events.EventArgs<SurveyLine>> SurveyLineRemoved;

        /// <summary>
        /// The handler is copied to a local before the check so it cannot become null between the
        /// test and the call. Exceptions a subscriber throws are caught inside the dispatched
        /// delegate.
        /// </summary>
        private void NotifySurveyLineAdded(SurveyLine surveyLine)
        {
            var handler = SurveyLineAdded;
            if (handler != null)
            {
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, new Common.Events.EventArgs<SurveyLine>(surveyLine));
                    }
                    catch
                    {

                    }
                });
            }
        }

        private void NotifySurveyLineRemoved(SurveyLine surveyLine)
        {
            var handler = SurveyLineRemoved;
            if (handler != null)
            {
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, new Common.Events.EventArgs<SurveyLine>(surveyLine));
                    }
                    catch
                    {

                    }
                });
            }
        }

        /// <summary>
        /// Any change to any line rewrites the whole file.
        /// </summary>
        private void OnSurveyLineChanged(object sender, EventArgs e)
        {
            SaveConfig();
        }

        #endregion

        /// <summary>
        /// Tries the plain name first, then "name (1)", "name (2)", and so on. With "A" and "A (1)"
        /// already taken, i=0 and i=1 are in use, so it returns "A (2)". If every attempt is taken,
        /// it returns the unchanged name.
        /// </summary>
        private string CreateNextLineName(string name, int maxAttempts = 100)
        {
            var root = name;
            var nameList = new HashSet<string>(surveyLines.Select(i => i.Name));
            for (var i = 0; i < maxAttempts; i++)
            {
                var tryName = (i == 0) ? name : $"{root} ({i})";
                if (nameList.Contains(tryName) == false)
                {
                    return tryName;
                }
            }
            return name;
        }

        /// <summary>
        /// Without InsertNodes this makes a plain copy. Otherwise it builds the new nodes along the
        /// chosen path with MaxNodeSpacing, and the name gets a suffix made of the path type and
        /// the spacing formatted with "0.###". Each branch goes through Add, so the new line is
        /// saved and announced.
        /// </summary>
        public void CopyLine(SurveyLine surveyLine, CopyLineOptions options)
        {
            if (surveyLine is null) throw new ArgumentNullException(nameof(surveyLine));
            if (options is null) throw new ArgumentNullException(nameof(options));

            if (!options.InsertNodes)
            {
                CopySurveyLine(surveyLine);
                return;
            }

            switch (options.LinePath)
            {
                case LinePath.Geodesic:

                    // The geodesic result is turned into a list before SetNodes, while the rhumb
                    // result is passed on as returned.
                    var geoNodes = RhumbLine.CreateGeodesicLine(surveyLine.Nodes, options.MaxNodeSpacing).ToList();
                    var newGeoSurveyLine = new SurveyLine(Guid.NewGuid())
                    {
                        Name = CreateNextLineName($"{surveyLine.Name}-Geodesic+{options.MaxNodeSpacing:0.###}")
                    };
                    
                    newGeoSurveyLine.SetNodes(geoNodes);
                    Add(newGeoSurveyLine);
                    break;

                case LinePath.RhumbLine:

                    var rhumbNodes = RhumbLine.CreateRhumbLine(surveyLine.Nodes, options.MaxNodeSpacing);
                    var newRhumbSurveyLine = new SurveyLine(Guid.NewGuid())
                    {
                        Name = CreateNextLineName($"{surveyLine.Name}-Rhumb+{options.MaxNodeSpacing:0.###}")
                    };
                    newRhumbSurveyLine.SetNodes(rhumbNodes);
                    Add(newRhumbSurveyLine);
                    break;
                default:
                    // Thrown for any LinePath value other than the two handled above.
                    throw new ArgumentOutOfRangeException(nameof(options.LinePath), options.LinePath, null);
            }

        }

        /// <summary>
        /// Each node is copied under a new Guid, so the copy shares no node identities with the
        /// source. A copy of "Line" is named "Line (1)" when "Line" exists.
        /// </summary>
        private void CopySurveyLine(SurveyLine surveyLine)
        {
            var newName = CreateNextLineName(surveyLine.Name);
            var newSurveyLine = new SurveyLine(Guid.NewGuid())
            {
                Name = newName
            };
            newSurveyLine.SetNodes(surveyLine.Nodes.Select(i => Node.UniqueNewCopy(Guid.NewGuid(), i)));
            Add(newSurveyLine);
        }
    }
}
