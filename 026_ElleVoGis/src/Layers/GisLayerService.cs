/*
 * Keeps the application's list of GIS layers, loads it from an XML file and writes it back. Load
 * restores saved layers through GisLayerFactory, then adds NavLab and CSV files found in shared
 * data folders. Adds, removes and layer ConfigChanged events call SaveConfig, which debounces
 * writes on a timer. Added and removed layers are announced on the WPF dispatcher. One lock guards
 * the list, another the timer, and a static third the file writes.
 */
using BitMiracle.LibTiff.Classic;
using ElleVo.Common;
using ElleVo.Common.Exceptions;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.NetworkService;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Gis.Layers
{
    /// <summary>
    /// Central management of IGIsLayer instances.
    /// </summary>
    [Export(typeof(IGisLayerService))]
    internal class GisLayerService : IGisLayerService
    {
        #region Private Fields

        public const string ConfigFileName = "GisLayers.xml";

        /// <summary>
        /// Only touched under _layersLock; readers get copies through GisLayers.
        /// </summary>
        private readonly List<IGisLayer> layers;

        /// <summary>
        /// Created by the first SaveConfig and re-armed by later calls; disposed in OnUnloaded.
        /// </summary>
        private Timer _debounceTimer;
        private const int DebounceMilliseconds = 2000;
        private string _pendingFilePath;

        private readonly object _layersLock = new object();
        private readonly object _debounceLock = new object();

        /// <summary>
        /// Identifies the whole layer document to the change monitor, unlike the per-layer notices
        /// keyed by layer Id.
        /// </summary>
        private static readonly Guid UniqueId = new Guid("22A8F48F-1C9C-4458-8A16-292FE4D7C8DB");

        /// <summary>
        /// Stays null when nothing exports IMonitorChanges, so each use checks for null.
        /// </summary>
        [Import(AllowDefault = true)]
        private IMonitorChanges changeMonitor;

        #endregion Private Fields

        #region Constructors

        [ImportingConstructor]
        public GisLayerService(ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
            layers = new List<IGisLayer>();
        }

        #endregion Constructors

        #region Properties

        private string WorkingFilePath => Path.Combine(Config.LocalConfigProjectFolder, ConfigFileName);

        public void SaveConfig(string filePath = null)
        {
            // Uses a debounce technique so multiple calls to this within
            // DebounceMilliseconds do not result in multiple file IO events
            lock (_debounceLock)
            {
                // Example: a call at 0 ms with path A and one at 1500 ms with null give a single
                // write at 3500 ms to WorkingFilePath, because each call overwrites the path and
                // pushes the due time back.
                _pendingFilePath = filePath ?? WorkingFilePath;
                _debounceTimer?.Change(DebounceMilliseconds, Timeout.Infinite);
                // On the first call the timer is still null, so Change above is skipped and the
                // timer is created already due. The infinite period means it fires once per
                // arming.
                _debounceTimer ??= new Timer(
                    _ =>
                    {
                        // The static lock keeps this write from overlapping a write by another
                        // instance.
                        lock (_saveConfigLock)
                        {
                            try
                            {
                                XDocument doc = XDocumentHelper.SaveDocument(
                                    _pendingFilePath,
                                    new XComment("4D Nav GIS Layers"),
                                    ToXElement("Layers"));
                                if (changeMonitor != null && doc != null)
                                {
                                    changeMonitor.NotifyOfChange(UniqueId, doc);
                                }
                            }
                            catch (Exception exception)
                            {
                                // A failed write is only traced; the next SaveConfig tries again.
                                Trace.WriteLine("Failed to save GIS layers file: " + exception.Message);
                            }
                        }
                    },
                    null,
                    DebounceMilliseconds,
                    Timeout.Infinite);
            }
        }

        /// <summary>
        /// Loads without scheduling a save, because layers go through HandleAdd rather than Add. A
        /// layer that fails to build is traced and skipped; any other failure, such as an
        /// unreadable file, is traced and ends the load.
        /// </summary>
        public async Task LoadConfigAsync(string filePath = null)
        {
            filePath ??= WorkingFilePath;
            try
            {
                var doc = XDocumentHelper.LoadDocument(filePath);
                if (doc == null)
                {
                    return;
                }

                XElement element = doc.Element("Layers");
                if (element != null)
                {
                    foreach (XElement node in element.Elements("Layer"))
                    {
                        try
                        {
                            HandleAdd(await GisLayerFactory.CreateAsync(node, LoggerFactory));
                        }
                        catch (Exception exception)
                        {
                            Trace.Write("Failed to load GIS layer: " + exception.Message);
                        }
                    }
                }
                if (changeMonitor != null)
                {
                    changeMonitor.NotifyOfChange(UniqueId, doc);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine($"Failed to load GIS layers file: {exception.Message}");

                // Exception means we can't read the file
                // Swallow the exception.
            }
        }

        /// <summary>
        /// Builds one Layer child per layer, in list order, from the copy GisLayers returns, so the
        /// lock is not held while layers serialize.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            foreach (IGisLayer layer in GisLayers)
            {
                element.Add(layer.ToXElement("Layer"));
            }

            return element;
        }

        public ILoggerFactory LoggerFactory { get; }

        #endregion Properties

        #region IGisLayerProvider

        public IEnumerable<IGisLayer> GisLayers
        {
            get
            {
                lock (_layersLock)
                {
                    // Copying under the lock lets callers enumerate while other threads add or
                    // remove; later changes do not appear in the copy.
                    return layers.ToList(); // return a copy
                }
            }
        }

        #region Add IGisLayer events

        public event EventHandler<GisLayerEventArgs> GisLayerAdded;

        public void NotifyItemAdded(IGisLayer item)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the handler between the
            // check and the call. Raising it needs Application.Current to exist, and any exception
            // thrown by a handler is discarded.
            var handler = GisLayerAdded;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler.Invoke(this, new GisLayerEventArgs(item));
                    }
                    catch { }
                });
            }
        }

        #endregion Add IGisLayer events

        #region Remove IGisLayer event

        public event EventHandler<GisLayerEventArgs> GisLayerRemoved;

        public void NotifyItemRemoved(IGisLayer item)
        {
            var handler = GisLayerRemoved;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler.Invoke(this, new GisLayerEventArgs(item));
                    }
                    catch { }
                });
            }
        }

        #endregion Remove IGisLayer event

        private void OnLayerConfigChanged(object sender, EventArgs e)
        {
            SaveConfig();
        }

        /// <summary>
        /// Takes a snapshot of the input and schedules a save even if every layer was null.
        /// </summary>
        public void Add(IEnumerable<IGisLayer> layersParam)
        {
            foreach (IGisLayer layer in layersParam.ToArray())
            {
                HandleAdd(layer);
            }

            SaveConfig();
        }

        public void Add(IGisLayer layer)
        {
            if (HandleAdd(layer))
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// Null is ignored and returns false. Nothing checks for duplicates, so adding the same
        /// instance twice stores it twice and subscribes to its ConfigChanged twice.
        /// </summary>
        private bool HandleAdd(IGisLayer layer)
        {
            if (layer != null)
            {
                lock (_layersLock)
                {
                    layers.Add(layer);
                }

                AddEventHandlers(layer);
                NotifyItemAdded(layer);
                return true;
            }
            return false;
        }

        private void AddEventHandlers(IGisLayer layer)
        {
            layer.ConfigChanged += OnLayerConfigChanged;
        }

        public void Remove(IEnumerable<IGisLayer> layersParam)
        {
            foreach (var layer in layersParam.ToArray())
            {
                HandleRemove(layer);
            }
            SaveConfig();
        }

        /// <summary>
        /// Per-layer file: the local config folder, then GIS, then the layer Id as the file name,
        /// with no extension.
        /// </summary>
        private static string FormatFilePath(IGisLayer layer) =>
            Path.Combine(Config.LocalConfigProjectFolder, "GIS", layer.Id.ToString());

        /// <summary>
        /// Writes one layer as its own document and reports it to the monitor under the layer's Id
        /// instead of UniqueId.
        /// </summary>
        private void SaveLayerConfig(IGisLayer layer)
        {
            if (layer == null) return;

            XDocument doc = XDocumentHelper.SaveDocument(
                FormatFilePath(layer),
                new XComment("4D Nav GIS Layer"),
                layer.ToXElement("Layer"));
            if (changeMonitor != null && doc != null)
            {
                changeMonitor.NotifyOfChange(layer.Id, doc);
            }
        }

        private void RemoveLayerConfig(IGisLayer layer)
        {
            if (layer == null) return;
            var fileName = FormatFilePath(layer);
            if (System.IO.File.Exists(fileName))
                System.IO.File.Delete(fileName);
        }

        public void Remove(IGisLayer layer)
        {
            if (HandleRemove(layer))
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// Handlers are detached before the list changes. List.Remove drops only the first match
        /// and its result is ignored, so any non-null layer, even one not in the list, is announced
        /// as removed and triggers a save.
        /// </summary>
        private bool HandleRemove(IGisLayer layer)
        {
            if (layer == null)
            {
                return false;
            }

            RemoveEventHandlers(layer);
            lock (_layersLock)
            {
                layers.Remove(layer);
            }

            NotifyItemRemoved(layer);

            return true;
        }

        private void RemoveEventHandlers(IGisLayer layer)
        {
            layer.ConfigChanged -= OnLayerConfigChanged;
        }

        #endregion IGisLayerProvider

        #region ILoadable

        static readonly object _saveConfigLock = new object();

        /// <summary>
        /// Awaited first so that saved layers come before the NavLab and CSV ones. Each Add
        /// schedules a save, but the debounce collapses them into one write. Being async void, this
        /// returns nothing the caller can await.
        /// </summary>
        public async void Load()
        {
            await LoadConfigAsync();
            // Check to see if the NavLab is installed. If so add NavLab layers
            var path = Path.Combine(Config.SharedDataProjectFolder, "NavLab");
            if (Directory.Exists(path))
            {
                foreach (var file in Directory.EnumerateFiles(path, "*.bin"))
                {
                    try
                    {
                        var layer = new Gis.NavLab.NavLabGisLayer(new Gis.NavLab.NavLabLayerConfig() { FileName = file });
                        Add(layer);
                    }
                    catch { }
                }
            }
            // Unlike the NavLab loop, a single try surrounds the whole CSV loop, so the first
            // failing file stops the remaining CSV files from loading.
            try
            {
                var csvRootPath = Path.Combine(Config.SharedDataProjectFolder, "CSV");
                if (Directory.Exists(csvRootPath))
                {
                    foreach (var file in Directory.EnumerateFiles(csvRootPath, "*.csv"))
                    {
                        var layer = new Gis.CsvLayer.CsvGisLayer(new Gis.CsvLayer.CsvLayerConfig() { FileName = file });
                        Add(layer);
                    }
                }
            }
            catch { }
        }

        public void OnLoaded()
        {
        }

        public void Unload()
        {
        }

        public void OnUnloaded()
        {
            // Iterates a copy, so disposing layers does not disturb the list being walked.
            foreach (var layer in GisLayers)
            {
                NotifyItemRemoved(layer);
                layer.Dispose();
            }
            lock (_debounceLock)
            {
                // Disposing the timer means a save whose due time has not yet come is not run
                // after the layers are disposed.
                _debounceTimer?.Dispose();
                _debounceTimer = null;
            }
            lock (_layersLock)
            {
                this.layers.Clear();
            }
        }

        #endregion ILoadable
    }
}
