using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.Terrains;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Maps3DX
{
    /// <summary>
    /// The model behind one 3D map control: its layer tree, selection and follow state, terrain
    /// shading, the saved configuration, and a periodic update notice for the items drawn on it.
    /// </summary>
    public class MapControlModel : BindableObject, IObservable<bool>, IDisposable
    {
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromSeconds(0.5);

        private readonly IColorMapBrushProvider colorMapBrushProvider;
        private readonly List<IObserver<bool>> observers = new List<IObserver<bool>>();
        private readonly DispatcherTimer updateTimer;
        private readonly TerrainShadingScaleControl terrainShadingScaleControl;

        private Dictionary<Guid, TerrainShadingConfiguration> terrainShadingConfigurations = new Dictionary<Guid, TerrainShadingConfiguration>();
        private Dictionary<TerrainControl3DX, TerrainShadingConfiguration> appliedTerrainShadingConfigurations = new Dictionary<TerrainControl3DX, TerrainShadingConfiguration>();

        /// <summary>
        /// Saved visibility and label state of each layer by id, read by LoadConfig and applied as
        /// layers are added.
        /// </summary>
        private readonly Dictionary<Guid, (bool? isVisible, bool? showLabels)> layerConfig = new Dictionary<Guid, (bool? isVisible, bool? showLabels)>();

        private IMapLayer selectedLayer;
        private DataLayer followedLayer;
        private Color surfaceColor = Colors.SteelBlue;
        private bool isDisposed;

        public MapControlModel(MapControl3DX mapControl, IColorMapBrushProvider colorMapBrushProvider)
        {
            MapControl = mapControl;
            this.colorMapBrushProvider = colorMapBrushProvider;
            Layers = new GroupLayer(this);
            MapTools = new MapToolsAndLayersControlModel(this);

            terrainShadingScaleControl = new TerrainShadingScaleControl();
            mapControl.Items2D.Add(terrainShadingScaleControl);

            updateTimer = new DispatcherTimer { Interval = UpdateInterval };
            updateTimer.Tick += OnUpdateTimerTick;
            updateTimer.Start();
        }

        public MapControl3DX MapControl { get; }

        /// <summary>
        /// The root of the layer tree.
        /// </summary>
        public GroupLayer Layers { get; }

        public MapToolsAndLayersControlModel MapTools { get; }

        /// <summary>
        /// The file that LoadConfig reads and SaveConfig writes.
        /// </summary>
        public string ConfigFilePath { get; set; }

        /// <summary>
        /// The one selected layer, or null.
        /// </summary>
        public IMapLayer SelectedLayer
        {
            get => selectedLayer;
            private set => SetProperty(ref selectedLayer, value);
        }

        /// <summary>
        /// The layer that the camera follows, or null. Setting a layer zooms to it once; a model
        /// layer then keeps the camera on the model as it moves.
        /// </summary>
        public DataLayer FollowedLayer
        {
            get => followedLayer;
            set
            {
                if (!SetProperty(ref followedLayer, value) || value == null) return;

                var extent = value.GetExtent();
                if (!extent.IsUndefined)
                    MapControl.ZoomToRealWorldExtent(extent.ToRect3D(), true);
            }
        }

        /// <summary>
        /// The colour of the sea surface drawn over the terrains.
        /// </summary>
        public Color SurfaceColor
        {
            get => surfaceColor;
            set
            {
                if (!SetProperty(ref surfaceColor, value)) return;
                MapControl.UpdateSurfaceColor(value);
            }
        }

        /// <summary>
        /// Gets the top level group layer with this id, adding it when missing.
        /// </summary>
        public GroupLayer AddLayer(Guid id, string name)
        {
            return Layers.GetOrAddChildGroupLayer(id, name);
        }

        /// <summary>
        /// Applies the saved visibility and label state to a layer that has just been added.
        /// </summary>
        public void ConfigureLayer(IMapLayer layer)
        {
            if (layer == null || !layerConfig.TryGetValue(layer.Id, out var config)) return;

            switch (layer)
            {
                case GroupLayer groupLayer:
                    if (config.isVisible.HasValue) groupLayer.IsVisible = config.isVisible;
                    if (config.showLabels.HasValue) groupLayer.ShowLabels = config.showLabels;
                    break;
                case DataLayer dataLayer:
                    if (config.isVisible.HasValue) dataLayer.IsVisible = config.isVisible.Value;
                    if (config.showLabels.HasValue) dataLayer.ShowLabels = config.showLabels.Value;
                    break;
            }
        }

        /// <summary>
        /// Keeps a single selection: a newly selected layer deselects the previous one.
        /// </summary>
        public void HandleLayerSelectionStateChanged(IMapLayer layer)
        {
            if (layer.IsSelected)
            {
                var previous = SelectedLayer;
                SelectedLayer = layer;
                if (previous != null && previous != layer)
                    previous.IsSelected = false;
            }
            else if (SelectedLayer == layer)
            {
                SelectedLayer = null;
            }
        }

        #region Terrain shading

        /// <summary>
        /// The shading of the terrains that use this colour map configuration, or null when there
        /// is none.
        /// </summary>
        public TerrainShadingConfiguration GetTerrainShadingConfiguration(Guid id)
        {
            return terrainShadingConfigurations.TryGetValue(id, out var configuration) ? configuration : null;
        }

        /// <summary>
        /// Rebuilds one shading configuration for each colour map in use, spanning the Z range of
        /// all terrains sharing it, and refreshes the terrains whose shading changed.
        /// </summary>
        public void ProcessTerrainShadingConfigurationsChange()
        {
            var terrains = MapControl.RealWorldContent.OfType<TerrainControl3DX>().ToArray();
            var newConfigurations = new Dictionary<Guid, TerrainShadingConfiguration>();

            if (colorMapBrushProvider != null)
            {
                var knownIds = new HashSet<Guid>(colorMapBrushProvider.ColorMapConfigIds);
                foreach (var group in terrains.GroupBy(t => t.TerrainShadingConfigurationId).Where(g => knownIds.Contains(g.Key)))
                {
                    var configuration = new TerrainShadingConfiguration(group.Key,
                        colorMapBrushProvider.GetColorMapConfigName(group.Key),
                        group.Min(t => t.BoundingBox.MinZ),
                        group.Max(t => t.BoundingBox.MaxZ),
                        TerrainColorMapZSource.OutputCrsZ,
                        colorMapBrushProvider.GetColorMapBrush(group.Key),
                        true,
                        true);

                    // An unchanged configuration keeps its instance, since the tiles compare by
                    // reference to decide whether to rebuild their material.
                    newConfigurations[group.Key] = terrainShadingConfigurations.TryGetValue(group.Key, out var old) && old.Equals(configuration)
                        ? old
                        : configuration;
                }
            }

            terrainShadingConfigurations = newConfigurations;

            // Only terrains whose configuration instance changed (new range, colour map or id)
            // rebuild their material; the record keeps the terrains now on the map only.
            var oldAppliedConfigurations = appliedTerrainShadingConfigurations;
            appliedTerrainShadingConfigurations = new Dictionary<TerrainControl3DX, TerrainShadingConfiguration>();
            foreach (var terrain in terrains)
            {
                newConfigurations.TryGetValue(terrain.TerrainShadingConfigurationId, out var newConfiguration);
                appliedTerrainShadingConfigurations[terrain] = newConfiguration;
                if (!oldAppliedConfigurations.TryGetValue(terrain, out var oldConfiguration) || !ReferenceEquals(oldConfiguration, newConfiguration))
                    terrain.ProcessMaterialChange();
            }

            terrainShadingScaleControl.TerrainShadingConfiguration = new ReadOnlyDictionary<Guid, TerrainShadingConfiguration>(newConfigurations);
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Reads the camera and the layer states from ConfigFilePath; a missing or unreadable file
        /// leaves the map as it is.
        /// </summary>
        public void LoadConfig()
        {
            if (string.IsNullOrEmpty(ConfigFilePath) || !File.Exists(ConfigFilePath)) return;

            try
            {
                var xConfig = XDocument.Load(ConfigFilePath).Element("Config");
                if (xConfig == null) return;

                var xCamera = xConfig.Element("LastCamera");
                if (xCamera != null)
                {
                    var position = ReadVector(xCamera.Element("Position"));
                    var look = ReadVector(xCamera.Element("LookVector"));
                    var up = ReadVector(xCamera.Element("UpVector"));
                    if (position.HasValue && look.HasValue && up.HasValue && look.Value.Length > 0 && up.Value.Length > 0)
                        MapControl.SetCameraPosition((Point3D)position.Value, look.Value, up.Value);
                }

                layerConfig.Clear();
                foreach (var xLayer in xConfig.Element("Layers")?.Elements("Layer") ?? Enumerable.Empty<XElement>())
                {
                    if (Guid.TryParse((string)xLayer.Attribute("Id"), out var id))
                        layerConfig[id] = ((bool?)xLayer.Attribute("IsVisible"), (bool?)xLayer.Attribute("ShowLabels"));
                }

                // Layers added before the configuration was read take their saved state now.
                foreach (var layer in AllLayers(Layers))
                    ConfigureLayer(layer);
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to load Map3DX configuration file: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes the camera in real-world coordinates and the state of every layer to
        /// ConfigFilePath.
        /// </summary>
        public void SaveConfig()
        {
            if (string.IsNullOrEmpty(ConfigFilePath)) return;

            try
            {
                // Layers not on the map now keep the state saved for them before.
                foreach (var layer in AllLayers(Layers))
                {
                    switch (layer)
                    {
                        case GroupLayer groupLayer:
                            layerConfig[layer.Id] = (groupLayer.IsVisible, groupLayer.ShowLabels);
                            break;
                        case DataLayer dataLayer:
                            layerConfig[layer.Id] = (dataLayer.IsVisible, dataLayer.ShowLabels);
                            break;
                    }
                }

                var xConfig = new XElement("Config",
                    new XElement("LastCamera",
                        WriteVector("Position", (Vector3D)MapControl.LastCameraPositionRealWorld),
                        WriteVector("LookVector", MapControl.LastCameraLookDirection),
                        WriteVector("UpVector", MapControl.LastUpDirection)),
                    new XElement("Layers", layerConfig.Select(c => new XElement("Layer",
                        new XAttribute("Id", c.Key),
                        c.Value.isVisible.HasValue ? new XAttribute("IsVisible", c.Value.isVisible.Value) : null,
                        c.Value.showLabels.HasValue ? new XAttribute("ShowLabels", c.Value.showLabels.Value) : null))));

                var folder = Path.GetDirectoryName(ConfigFilePath);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                new XDocument(xConfig).Save(ConfigFilePath);
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to save Map3DX configuration file: {ex.Message}");
            }
        }

        private static IEnumerable<IMapLayer> AllLayers(GroupLayer group)
        {
            foreach (var layer in group)
            {
                yield return layer;
                if (layer is GroupLayer childGroup)
                    foreach (var child in AllLayers(childGroup))
                        yield return child;
            }
        }

        private static XElement WriteVector(string name, Vector3D vector)
        {
            return new XElement(name,
                new XAttribute("X", vector.X),
                new XAttribute("Y", vector.Y),
                new XAttribute("Z", vector.Z));
        }

        /// <summary>
        /// Null when the element is missing or holds a missing or invalid coordinate.
        /// </summary>
        private static Vector3D? ReadVector(XElement xElement)
        {
            var x = (double?)xElement?.Attribute("X");
            var y = (double?)xElement?.Attribute("Y");
            var z = (double?)xElement?.Attribute("Z");
            if (!x.HasValue || !y.HasValue || !z.HasValue || !x.Value.IsValid() || !y.Value.IsValid() || !z.Value.IsValid())
                return null;
            return new Vector3D(x.Value, y.Value, z.Value);
        }

        #endregion

        #region Update notices

        /// <summary>
        /// The observer gets OnNext on the UI thread at every update interval until the returned
        /// token is disposed. Observers with a priority are called in ascending priority order,
        /// the others after them in the order they subscribed.
        /// </summary>
        public IDisposable Subscribe(IObserver<bool> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));

            var priority = (observer as IHavePriority)?.Priority ?? int.MaxValue;
            var index = 0;
            while (index < observers.Count && ((observers[index] as IHavePriority)?.Priority ?? int.MaxValue) <= priority)
                index++;
            observers.Insert(index, observer);

            return new Unsubscriber(observers, observer);
        }

        private void OnUpdateTimerTick(object sender, EventArgs e)
        {
            // A copy, since an observer may unsubscribe while being notified.
            foreach (var observer in observers.ToArray())
            {
                try
                {
                    observer.OnNext(true);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Map3DX item update failed: {ex.Message}");
                }
            }
        }

        private sealed class Unsubscriber : IDisposable
        {
            private readonly List<IObserver<bool>> observers;
            private readonly IObserver<bool> observer;

            public Unsubscriber(List<IObserver<bool>> observers, IObserver<bool> observer)
            {
                this.observers = observers;
                this.observer = observer;
            }

            public void Dispose()
            {
                observers.Remove(observer);
            }
        }

        #endregion

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;

            updateTimer.Stop();
            updateTimer.Tick -= OnUpdateTimerTick;

            foreach (var observer in observers.ToArray())
                observer.OnCompleted();
            observers.Clear();

            Layers.Dispose();
        }
    }
}
