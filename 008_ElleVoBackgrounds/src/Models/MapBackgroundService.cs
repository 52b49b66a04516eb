/*
 * Backgrounds are kept in memory in a list guarded by a lock and mirrored to an XML file, and that
 * whole file is rewritten on each save. Load fills the list from the file without saving. OnLoaded
 * then reads each drawing, and OnUnloaded drops the service's subscriptions and empties the list.
 * Adding or removing changes the list under the lock, then raises ItemAdded or ItemRemoved and
 * saves outside it. The service also listens to each listed background's ConfigChanged so that
 * edits are saved too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;

namespace ElleVo.Backgrounds.Models
{
    /// <summary>
    /// Keeps the backgrounds of the project in Backgrounds.xml in the local project folder: loaded
    /// on Load, saved again whenever a background is added, removed or changed.
    /// </summary>
    [Export(typeof(IMapBackgroundService))]
    internal class MapBackgroundService : IMapBackgroundService
    {
        /// <summary>
        /// Joined onto the local project folder by the parameterless constructor.
        /// </summary>
        public const string ConfigFileName = "Backgrounds.xml";

        /// <summary>
        /// The file types of a CAD background.
        /// </summary>
        private static readonly string[] BackgroundFileExtensions = { ".dwg", ".dxf" };

        /// <summary>
        /// Read and changed only under syncLock; events and saving run outside the lock.
        /// </summary>
        private readonly List<Background> backgrounds = new List<Background>();
        private readonly object syncLock = new object();

        /// <summary>
        /// When the project folder is null, Path.Combine(string.Empty, "Backgrounds.xml") gives
        /// just "Backgrounds.xml", a path relative to the process's current directory.
        /// </summary>
        public MapBackgroundService()
            : this(Path.Combine(Config.LocalConfigProjectFolder ?? string.Empty, ConfigFileName))
        {
        }

        /// <summary>
        /// Lets code with internal access choose the file path.
        /// </summary>
        internal MapBackgroundService(string configFilePath)
        {
            ConfigFilePath = configFilePath;
        }

        internal string ConfigFilePath { get; }

        public IEnumerable<Background> Backgrounds
        {
            get
            {
                lock (syncLock)
                {
                    // Returns a copy, so callers can enumerate it without the lock while
                    // backgrounds are added or removed.
                    return backgrounds.ToList();
                }
            }
        }

        public event EventHandler<EventArgs<Background>> ItemAdded;

        public event EventHandler<EventArgs<Background>> ItemRemoved;

        /// <summary>
        /// No duplicate check: adding the same background twice lists it twice and subscribes its
        /// ConfigChanged twice, so each of its changes then saves twice.
        /// </summary>
        public void AddItem(Background background)
        {
            if (background == null)
                throw new ArgumentNullException(nameof(background));

            HandleAdd(background);
            SaveConfig();
        }

        /// <summary>
        /// A background that is not listed returns at once, with no event and no save.
        /// </summary>
        public void RemoveItem(Background background)
        {
            lock (syncLock)
            {
                if (!backgrounds.Remove(background))
                    return;
            }

            background.ConfigChanged -= OnBackgroundConfigChanged;
            ItemRemoved?.Invoke(this, new EventArgs<Background>(background));
            SaveConfig();
        }

        /// <summary>
        /// Only CAD drawings become backgrounds; other dropped files are left to the modules that
        /// read them.
        /// </summary>
        public void AddFile(string fileName)
        {
            // Lowercased so ".DWG" also matches; a name with no extension gives an empty string,
            // and a null name gives null, and both are skipped.
            if (!BackgroundFileExtensions.Contains(Path.GetExtension(fileName)?.ToLowerInvariant()))
                return;

            // AddItem runs first, so the background is listed, saved and announced through
            // ItemAdded before its drawing is read.
            var background = BackgroundFactory.Create(fileName);
            AddItem(background);
            background.LoadFile();
        }

        /// <summary>
        /// Shared by AddItem and LoadConfig; it does not save, so loading never rewrites the file
        /// it is reading.
        /// </summary>
        private void HandleAdd(Background background)
        {
            lock (syncLock)
            {
                backgrounds.Add(background);
            }

            background.ConfigChanged += OnBackgroundConfigChanged;
            ItemAdded?.Invoke(this, new EventArgs<Background>(background));
        }

        /// <summary>
        /// A change to any one subscribed background rewrites the whole file.
        /// </summary>
        private void OnBackgroundConfigChanged(object sender, EventArgs e)
        {
            SaveConfig();
        }

        internal XElement ToXElement(XName name)
        {
            // Built from the Backgrounds snapshot, so the XML reflects the list as copied under
            // the lock.
            return new XElement(name, Backgrounds.Select(i => i.ToXElement("Background")));
        }

        /// <summary>
        /// Write failures are traced and swallowed, so the in-memory add or remove still stands
        /// even when the file is not updated.
        /// </summary>
        internal void SaveConfig()
        {
            try
            {
                XDocumentHelper.SaveDocument(ConfigFilePath, new XComment("Map backgrounds"), ToXElement("Backgrounds"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save backgrounds: {ex.Message}");
            }
        }

        /// <summary>
        /// A background that cannot be read, or whose file is gone, is left out and traced.
        /// </summary>
        internal void LoadConfig()
        {
            // A missing file leaves the list empty. Errors from XDocument.Load are not caught here
            // and reach the caller of Load.
            if (!File.Exists(ConfigFilePath))
                return;

            // A document without a root yields no elements.
            foreach (var element in XDocument.Load(ConfigFilePath).Root?.Elements("Background") ?? Enumerable.Empty<XElement>())
            {
                try
                {
                    // The try is per element, so one unreadable entry does not stop the ones after
                    // it.
                    HandleAdd(BackgroundFactory.Create(element));
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Failed to load background: {ex.Message}");
                }
            }
        }

        #region ILoadable

        public void Load()
        {
            LoadConfig();
        }

        /// <summary>
        /// The drawings are read once the program has loaded, so the CAD loader is in place.
        /// </summary>
        public void OnLoaded()
        {
            foreach (var background in Backgrounds)
            {
                background.LoadFile();
            }
        }

        public void Unload()
        {
        }

        public void OnUnloaded()
        {
            // Unsubscribed before clearing, so later edits to these objects no longer save the
            // file; no ItemRemoved is raised for them.
            foreach (var background in Backgrounds)
            {
                background.ConfigChanged -= OnBackgroundConfigChanged;
            }

            lock (syncLock)
            {
                backgrounds.Clear();
            }
        }

        #endregion
    }
}
