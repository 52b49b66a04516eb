/*
 * Keeps the working project's waypoints in memory, reads them from and writes them to an XML file
 * in the local working project folder, and reports additions, removals and edits through events
 * raised via the application dispatcher. One lock object guards the list, and readers get array
 * copies taken under it. Add, Update and Remove rewrite the whole file when their save flag is
 * set, and so does every Changed event from a tracked waypoint. While saving is suppressed, those
 * writes are deferred through a pending flag. A waypoint is tracked from Add, which subscribes to
 * its Changed and RemovalRequested events, until Remove unsubscribes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Geodetics;
using ElleVo.Waypoints.Events;
using ElleVo.Waypoints.LocalizedResources;

namespace ElleVo.Waypoints
{
    [Export(typeof(IWaypointService))]
    [Export(typeof(IThreeDObjectProvider))]
    public class WaypointService : IWaypointService, IWaypointsProvider, IUniqueName, ICategoryProvider, IThreeDObjectProvider
    {
        private const string DefaultFilename = @"Waypoints.xml";
        /// <summary>
        /// Returned by Id as this service's identity.
        /// </summary>
        public static Guid WaypointServiceId = new Guid("{AA811286-12B9-41EB-96BE-3BCFCCB6ACEC}");
        private readonly IFileSyncService fileSyncService;
        private readonly object syncLock;
        private List<Waypoint> waypoints;
        /// <summary>
        /// Set when Save is called during suppression, so that lifting suppression writes exactly
        /// once.
        /// </summary>
        private bool pendingChanges;
        private bool suppressSaveChanges;

        /// <summary>
        /// Recomputed on every access from Config, so a changed project folder takes effect at the
        /// next Load or Save.
        /// </summary>
        private string WorkingFilePath => Path.Combine(Config.LocalWorkingProjectFolder, DefaultFilename);

        public event EventHandler<WaypointCollectionChangedEventArgs> CollectionChanged;
        public event EventHandler<EventArgs<Waypoint>> Removed;

        [ImportingConstructor]
        public WaypointService(IFileSyncService fileSyncService)
        {
            this.fileSyncService = fileSyncService;
            syncLock = new object();
            waypoints = new List<Waypoint>();
        }

        /// <summary>
        /// A missing file leaves the list untouched. Loaded items are appended to whatever the list
        /// already holds. Two layouts are read: a Waypoints root, whose items Waypoint parses
        /// itself, or an ArrayOfWaypoint root with Id, Name, Lat, Lon, Depth, Color and Plot child
        /// elements.
        /// </summary>
        public void Load()
        {
            string workingPath = WorkingFilePath;
            if (!File.Exists(workingPath))
            {
                return;
            }

            try
            {
                XDocument xdoc = XDocument.Load(workingPath);
                XElement workingElement = xdoc.Element("Waypoints");
                if (workingElement != null)
                {
                    foreach (XElement element in workingElement.Elements("Waypoint"))
                    {
                        // The try is per item, so one malformed element is traced and skipped
                        // while the rest still load.
                        try
                        {
                            var waypoint = new Waypoint(element, FileSyncService);
                            // Passes false so that loading does not rewrite the file once per
                            // item.
                            Add(waypoint, false);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(string.Format("Failed to load item: {0}", ex.Message));
                        }
                    }
                }
                else
                {
                    workingElement = xdoc.Element("ArrayOfWaypoint");
                    if (workingElement != null)
                    {
                        foreach (XElement element in workingElement.Elements("Waypoint"))
                        {
                            try
                            {
                                // Depth is read in metres and inverted to give the elevation, and
                                // Plot becomes the Active flag.
                                var waypoint = new Waypoint((Guid) element.Element("Id"), fileSyncService)
                                {
                                    Name = (string) element.Element("Name"),
                                    Geographic2D = new Geographic2D(new Latitude((double) element.Element("Lat")),
                                        new Longitude((double) element.Element("Lon"))),
                                    Elevation = Length.FromMetres((double) element.Element("Depth")).Inverse(),
                                    Graphics = new Graphics(((string) element.Element("Color")).FromColorString()),
                                    Active = (bool) element.Element("Plot")
                                };
                                // Uses the default shouldSave, so each item in this layout
                                // triggers Save, and the file is rewritten in the Waypoints layout
                                // during the load unless saving is suppressed.
                                Add(waypoint);
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(string.Format("Failed to load item: {0}", ex.Message));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers an unreadable or malformed file. Items added before the failure stay in
                // the list.
                Trace.WriteLine(string.Format("Failed to load waypoint file: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Disposes and drops every waypoint without saving or raising events, so the file on disk
        /// keeps its contents for the next Load.
        /// </summary>
        public void Unload()
        {
            lock (syncLock)
            {
                foreach (Waypoint waypoint in waypoints.ToArray())
                {
                    waypoint.Dispose();
                }

                waypoints.Clear();
            }
        }

        /// <summary>
        /// Acts only on a change of state. For example, after suppressing and then making three
        /// Adds, nothing is written; setting it back to false performs a single Save.
        /// </summary>
        public void SupressSaveChanges(bool suppressChanges)
        {
            if (suppressSaveChanges != suppressChanges)
            {
                suppressSaveChanges = suppressChanges;
                if (!suppressSaveChanges && pendingChanges)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// An empty list deletes the file. Otherwise the new file is written beside the old one and
        /// then replaces it, so a failed write keeps the old file. Failures are traced, and the
        /// pending flag is cleared anyway.
        /// </summary>
        public void Save()
        {
            if (suppressSaveChanges)
            {
                pendingChanges = true;
                return;
            }

            string workingPath = WorkingFilePath;
            try
            {
                // The folder may not exist yet in a new project, and both the delete and the write
                // need it.
                Directory.CreateDirectory(Path.GetDirectoryName(workingPath));
                if (waypoints.Count == 0 && File.Exists(workingPath))
                {
                    File.Delete(workingPath);
                }

                if (waypoints.Count > 0)
                {
                    XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                        new XComment("4D Nav Waypoints"));
                    var workingElement = new XElement("Waypoints", new XAttribute("Version", "1.0"),
                        new XAttribute("GeographicCRS", Geodesy.Instance.Working.Geog2DCrsCode), new XAttribute("VerticalCRS", "Set Code here"));
                    // Enumerates the Waypoints snapshot, so changes made to the list during the
                    // write don't disturb the loop.
                    foreach (Waypoint waypoint in Waypoints)
                    {
                        workingElement.Add(waypoint.ToXElement("Waypoint"));
                    }

                    xdoc.Add(workingElement);
                    xdoc.Save(workingPath + ".tmp");
                    // File.Replace needs an existing destination, so the first save of a project
                    // moves the temporary file into place instead.
                    if (File.Exists(workingPath)) File.Replace(workingPath + ".tmp", workingPath, null); else File.Move(workingPath + ".tmp", workingPath);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to save waypoints: {0}", ex.Message));
            }

            pendingChanges = false;
        }

        #region IWaypointService Members

        public IFileSyncService FileSyncService => fileSyncService;
        public Guid Id => WaypointServiceId;
        /// <summary>
        /// Name and Description return the same localized text.
        /// </summary>
        public string Name => Strings.Waypoints;
        public string Description => Strings.Waypoints;

        /// <summary>
        /// Returns an array copy, so callers can enumerate it while the list changes. The returned
        /// IList is fixed-size, and editing it never reaches the service.
        /// </summary>
        public IList<Waypoint> Waypoints
        {
            get
            {
                lock (syncLock)
                {
                    return waypoints.ToArray();
                }
            }
        }

        public IEnumerable<string> Categories
        {
            get
            {
                lock (syncLock)
                {
                    // Only active waypoints contribute, and each category appears once, ordered by
                    // the Sort extension.
                    return waypoints.Where(s => s.Active).Select(s => s.Category).Distinct().Sort();
                }
            }
        }

        /// <summary>
        /// The new waypoint is not tracked or saved until it is passed to Add.
        /// </summary>
        public Waypoint CreateWaypoint(Guid id)
        {
            return new Waypoint(id, fileSyncService);
        }

        /// <summary>
        /// Returns false for null or for an empty Id before looking in the list. The match itself
        /// is whatever List.Contains decides for Waypoint.
        /// </summary>
        public bool Exists(Waypoint item)
        {
            if (item != null && item.Id != Guid.Empty)
            {
                if (waypoints.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// There is no duplicate check: adding the same waypoint twice lists it twice and
        /// subscribes its handlers twice. The save happens inside the lock, while subscribing and
        /// notifying happen after it.
        /// </summary>
        public void Add(Waypoint item, bool shouldSave = true)
        {
            lock (syncLock)
            {
                waypoints.Add(item);
                if (shouldSave)
                {
                    Save();
                }
            }

            item.Changed += OnWaypointChanged;
            item.RemovalRequested += OnWaypointRemovalRequested;
            NotifyWaypointAdded(item);
        }

        /// <summary>
        /// Looks the target up by Id and falls back to Name. With no match it returns without
        /// saving or raising anything. The stored instance is updated in place, not replaced by
        /// item.
        /// </summary>
        public void Update(Waypoint item, bool shouldSave = true)
        {
            lock (syncLock)
            {
                Waypoint waypointToUpdate = waypoints.FirstOrDefault(i => i.Id == item.Id);
                if (waypointToUpdate == null)
                {
                    waypointToUpdate = waypoints.FirstOrDefault(i => i.Name == item.Name);
                }

                if (waypointToUpdate == null)
                {
                    return;
                }

                waypointToUpdate.UpdateFrom(item);
                waypointToUpdate.IsUpdated = true;
                waypointToUpdate.NotifyConfigChanged();
                if (shouldSave)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Asks the user first. If the removal is refused, it throws after Remove has already shown
        /// the error, and the exception is discarded here.
        /// </summary>
        private void OnWaypointRemovalRequested(object sender, EventArgs e)
        {
            var waypoint = sender as Waypoint;
            string message = string.Format(
                "Are you sure you wish to remove waypoint {0} from this and all networked systems?",
                waypoint.Name);

            if (ElleVo.Framework.MessageBox.Show(message, "Confirm", ElleVo.Framework.MessageBoxButton.YesNo,
                    ElleVo.Framework.MessageBoxImage.Question) == ElleVo.Framework.MessageBoxResult.Yes)
            {
                try
                {
                    Remove(waypoint, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// If the single-argument Remove throws, neither the save nor the removal notification
        /// happens.
        /// </summary>
        public void Remove(Waypoint item, bool shouldSave = true)
        {
            Remove(item);
            if (shouldSave)
            {
                Save();
            }

            NotifyWaypointRemoved(item);
        }

        #endregion

        /// <summary>
        /// A call with one argument binds to this overload rather than the one with the optional
        /// shouldSave, so it neither saves nor notifies. If NotifyAttemptingRemoval throws, the
        /// error is shown and rethrown, and the waypoint stays listed and subscribed. Otherwise it
        /// is unsubscribed and disposed before it leaves the list.
        /// </summary>
        public void Remove(Waypoint item)
        {
            try
            {
                item.NotifyAttemptingRemoval();
            }
            catch (Exception ex)
            {
                ElleVo.Framework.MessageBox.Show(ex.Message, "Error removing waypoint", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
                throw;
            }

            item.Changed -= OnWaypointChanged;
            item.RemovalRequested -= OnWaypointRemovalRequested;
            item.Dispose();
            lock (syncLock)
            {
                waypoints.Remove(item);
            }
        }

        #region Helper Methods

        private void NotifyWaypointAdded(Waypoint waypoint)
        {
            NotifyCollectionChanged(new WaypointAddedEventArgs(waypoint));
        }

        private void NotifyWaypointRemoved(Waypoint waypoint)
        {
            NotifyCollectionChanged(new WaypointRemovedEventArgs(waypoint));
            // Removed is dispatched after CollectionChanged, and neither call waits for its
            // handlers.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    Removed?.Invoke(this, new EventArgs<Waypoint>(waypoint));
                }
                catch
                {
                }
            });
        }

        private void NotifyCollectionChanged(WaypointCollectionChangedEventArgs e)
        {
            // A handler exception is discarded, but any handlers after it in the invocation list
            // are skipped for that event.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    CollectionChanged?.Invoke(this, e);
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Any change to a tracked waypoint rewrites the whole file, or defers the write while
        /// suppressed, before the modification is announced.
        /// </summary>
        private void OnWaypointChanged(object sender, WaypointChangedEventArgs e)
        {
            Save();
            NotifyCollectionChanged(new WaypointModifiedEventArgs(e.Waypoint));
        }

        #endregion
        /// <summary>
        /// Builds the list from a copy taken under the lock, and includes only active waypoints
        /// that have a 3D visual.
        /// </summary>
        public IList<IThreeDObject> Objects
        {
            get
            {
                var list = new List<IThreeDObject>();
                foreach (var waypoint in Waypoints)
                {
                    if (waypoint.Has3DVisual && waypoint.Active)
                    {
                        list.Add(waypoint);
                    }
                }

                return list;
            }
        }
    }
}
