/*
 * Keeps one map category layer in step with the waypoint service. WaypointsCategoryMap3DxViewModel
 * shows the active waypoints of a single category as child layers, keyed by waypoint Id. It reacts
 * to add, remove and modify events by adding, dropping or rebuilding entries. Each entry is a
 * WaypointMap3DxViewModel, which owns the waypoint's data layer and forwards the waypoint's
 * Changed events to a change handler. Disposing the category disposes every entry and then the
 * group layer.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics;
using ElleVo.Guidance.ViewModels;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Waypoints.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;

namespace ElleVo.Waypoints.ViewModels
{
    public class WaypointsCategoryMap3DxViewModel : IDisposable
    {
        public GroupLayer MapLayer { get; }
        public MapControlModel Map3Dx { get; }

        /// <summary>
        /// Maps waypoint Id to the entry that owns its data layer and event subscription; removal
        /// and disposal go through this map.
        /// </summary>
        private readonly Dictionary<Guid,WaypointMap3DxViewModel> vmDictionary = new Dictionary<Guid, WaypointMap3DxViewModel>();
        private string category;
        private IFileSyncService fileSyncService;
        private IHandleWaypointChanges changeHandler;
        private IWaypointService waypointService;
        private IWaypointService WaypointService
        {
            get => waypointService;
            set => waypointService = value;
        }

        public WaypointsCategoryMap3DxViewModel(GroupLayer mapLayer, IHandleWaypointChanges changeHandler, IWaypointService waypointService,IFileSyncService fileSyncService, string category)
        {
            this.changeHandler = changeHandler;

            Map3Dx = mapLayer.Map;
            MapLayer = mapLayer;
            this.category = category;
            this.fileSyncService = fileSyncService;

            vmDictionary = new Dictionary<Guid, WaypointMap3DxViewModel>();
            WaypointService = waypointService;

            // Only active waypoints of this category are drawn when the layer is built; later
            // changes arrive through HandleWaypointCollectionChanged.
            foreach (var waypoint in WaypointService.Waypoints.Where(s=>s.Category ==category && s.Active ==true))
            {
                AddWaypointEntity(waypoint);
            }
        }

        /// <summary>
        /// Removal only checks the category, while add and modify also require Active; a modified
        /// waypoint is dropped when it leaves the category or becomes inactive.
        /// </summary>
        public void HandleWaypointCollectionChanged(WaypointCollectionChangedEventArgs e)
        {
            if (e is WaypointAddedEventArgs)
            {
                if (e.Waypoint.Category == category && e.Waypoint.Active == true)
                {
                    AddWaypointEntity(e.Waypoint);
                }
                return;
            }
            if (e is WaypointRemovedEventArgs)
            {
                if (e.Waypoint.Category == category)
                {
                    RemoveWaypointEntity(e.Waypoint);
                }
                return;
            }
            if (e is WaypointModifiedEventArgs)
            {
                // Entries are found by reference to the waypoint object, not by Id.
                var model = vmDictionary.Values.FirstOrDefault(s => s.Waypoint == e.Waypoint);
                if (e.Waypoint.Category == category && e.Waypoint.Active == true && model == null)
                {
                    AddWaypointEntity(e.Waypoint);
                }
                else if (e.Waypoint.Category != category || e.Waypoint.Active !=true)
                {
                    if (model != null)
                        RemoveWaypointEntity(e.Waypoint);
                }
                else if (e.Waypoint.Category == category &&
                         e.Waypoint.Active == true &&
                         model != null)
                {
                    // A modified waypoint still in this category is rebuilt so that its name,
                    // model, position and colour are read again.
                    RemoveWaypointEntity(e.Waypoint);
                    AddWaypointEntity(e.Waypoint);
                }
            }
        }

        private void AddWaypointEntity(Waypoint waypoint)
        {
            // The check is against the layer's children, so a waypoint whose layer already exists
            // is not added a second time.
            if (MapLayer.Any(s => s.Id == waypoint.Id))
            {
                // the waypoint has already been added to the layer
                return;
            }
            // no need to await
            LoadWaypointAsync(waypoint);
        }

        private void RemoveWaypointEntity(Waypoint waypoint)
        {
            // An Id with no entry is ignored, so removing a waypoint that was never drawn is
            // harmless.
            if (vmDictionary.TryGetValue(waypoint.Id, out var wv))
            {
                wv.Dispose();
                vmDictionary.Remove(wv.Waypoint.Id);
            }
        }

        /// <summary>
        /// An inactive waypoint still gets an entry, with a null data layer, so it stays subscribed
        /// to Changed.
        /// </summary>
        public async Task LoadWaypointAsync(Waypoint waypoint, bool isSelected = false)
        {
            DataLayer dataLayer;
            if (waypoint.Active == false)
            {
                dataLayer = null;
            }
            else
            {
                var provider = new WaypointMenuProvider(waypointService, waypoint);
                dataLayer = await MapLayersHelper.AddWaypointChildLayerAsync(
                    waypoint.Id,
                            MapLayer,
                            waypoint.Name,
                            waypoint.Visual3DObject.GetFile(),
                            GetWaypointPositioning(waypoint),
                            waypoint.Graphics.SymbolConfig.Symbol.Color,
                            provider);
                // Selection is set only after the child layer exists.
                dataLayer.IsSelected = isSelected;

            }
            // Dictionary.Add throws if an entry with this Id is already present.
            var vm = new WaypointMap3DxViewModel(changeHandler, dataLayer, waypoint);
            vmDictionary.Add(waypoint.Id, vm);
        }

        private static ModelPositioning GetWaypointPositioning(Waypoint waypoint)
        {
            // Model offsets are converted to the working unit of measure; the rotation angles are
            // passed as decimal degrees.
            Point3D Position1 = new Point3D(waypoint.Visual3DObject.Config.Offsets.X.ToUnitType(Geodesy.Instance.Working.UoM).Value,
                   waypoint.Visual3DObject.Config.Offsets.Y.ToUnitType(Geodesy.Instance.Working.UoM).Value,
                   waypoint.Visual3DObject.Config.Offsets.Z.ToUnitType(Geodesy.Instance.Working.UoM).Value);

            return new ModelPositioning(waypoint.Point3D,
                Position1,
                waypoint.Visual3DObject.Config.Scale,
                waypoint.Visual3DObject.Config.Rotation.Heading.DecimalDegrees,
                waypoint.Visual3DObject.Config.Rotation.Pitch.DecimalDegrees,
                waypoint.Visual3DObject.Config.Rotation.Roll.DecimalDegrees);
        }

        public void Dispose()
        {

            // Enumerates a copy of the values while each entry is disposed.
            foreach (var vm in vmDictionary.Values.ToList())
            {
                vm.Dispose();
            }
            vmDictionary.Clear();

            MapLayer.Dispose();
            WaypointService = null;
     
        }
    }

    /// <summary>
    /// Per-waypoint entry: holds the data layer (null for an inactive waypoint) and a snapshot of
    /// name, file path and active flag taken at construction.
    /// </summary>
    public class WaypointMap3DxViewModel : IDisposable
    {
        public IHandleWaypointChanges ChangeHandler { get; }
        public Waypoint Waypoint { get; }
        public DataLayer WaypointLayer { get; private set; }
        public string Name { get; set; }
        public string FilePath { get; }
        public bool Active { get; }
        private bool isDisposed;

        public WaypointMap3DxViewModel(IHandleWaypointChanges changeHandler, DataLayer waypointLayer, Waypoint waypoint)
        {
            ChangeHandler = changeHandler;
            WaypointLayer = waypointLayer;
            Waypoint = waypoint;
            Name = waypoint.Name;
            FilePath = waypoint.Visual3DObject.GetFile();
            Active = waypoint.Active;

            // This subscription is what routes waypoint edits to the change handler; Dispose
            // removes it.
            Waypoint.Changed += OnWaypointChanged;
        }

        private void OnWaypointChanged(object sender, WaypointChangedEventArgs e)
        {
            if (sender is Waypoint waypoint)
            {
                ChangeHandler.Handle(waypoint);
            }
        }

        /// <summary>
        /// The isDisposed flag makes repeated calls do nothing, so the layer is disposed and the
        /// handler detached only once.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            Waypoint.Changed -= OnWaypointChanged;

            WaypointLayer?.Dispose();
            WaypointLayer = null;
        }
    }
}
