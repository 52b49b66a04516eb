/*
 * Mirrors every structure from an IStructuresProvider into a 3D map as data layers under one
 * "Structures" group layer with a fixed Guid. The collection class creates a
 * StructureMap3DxViewModel per structure through the async CreateAsync factory. It does this first
 * for the provider's current list on the thread pool, then for each StructureAdded event. The
 * view-model list is shared between thread-pool loads and removals queued on the constructing
 * thread's dispatcher, so every access holds _viewModelsLock. Each per-structure view model
 * reloads its model whenever its structure raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Common.Cad;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;


namespace ElleVo.SubseaStructures.ViewModels
{
    using System.Windows.Media;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Units;

    public class StructuresMap3DxViewModel : IDisposable
    {
        private static readonly Guid structuresGuid = new Guid("2995B814-AB56-4DCD-9A78-3DA910D16986");
        private GroupLayer _parentGroupLayer;

        public StructuresMap3DxViewModel(MapControlModel map3D, IStructuresProvider structuresProvider)
        {
            Map3Dx = map3D;
            StructuresProvider = structuresProvider;

            // The group layer is created before any load starts, because every per-structure layer
            // is added under it.
            _parentGroupLayer = map3D.AddLayer(structuresGuid, "Structures");
            _viewModels = new List<StructureMap3DxViewModel>();
            // Captures the dispatcher of the constructing thread; removals are later marshalled to
            // it.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Initial loading starts on the thread pool and is not awaited, so the constructor
            // returns before any model is loaded.
            Task.Run(LoadStructuresAsync);
            StructuresProvider.StructureAdded += OnStructureAdded;
            StructuresProvider.StructureRemoved += OnStructureRemoved;
        }

        private List<StructureMap3DxViewModel> _viewModels;
        private readonly object _viewModelsLock = new object();
        private Dispatcher _dispatcher;
        public MapControlModel Map3Dx { get; }
        private IStructuresProvider StructuresProvider { get; }

        private void OnStructureAdded(object sender, StructureEventArgs e)
        {
            // The provider's own instance with the same Id is used, and an Id the provider no
            // longer lists is ignored.
            var found = StructuresProvider.Structures.FirstOrDefault(i => i.Id == e.Structure.Id);
            if (found == null)
            {
                return;
            }

            try
            {
                // The load is not awaited: the catch covers only starting the task, and load
                // failures are swallowed inside LoadStructureAsync.
                Task.Run(() => { return LoadStructureAsync(found); });
            }
            catch { }
        }

        private void OnStructureRemoved(object sender, StructureEventArgs e)
        {
            StructureMap3DxViewModel found;
            lock (_viewModelsLock)
            {
                // A structure whose load has not finished yet is not in the list, so its removal
                // finds nothing and returns.
                found = _viewModels.FirstOrDefault(i => i.Structure.Id == e.Structure.Id);
            }
            if (found == null)
            {
                return;
            }

            try
            {
                // Disposal and list removal are queued on the dispatcher of the thread that
                // created this view model.
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    found.Dispose();
                    lock (_viewModelsLock)
                    {
                        _viewModels.Remove(found);
                    }
                }));
            }
            catch { }
        }

        private async Task LoadStructuresAsync()
        {
            // Structures load one after another, each awaited before the next starts.
            foreach (var i in StructuresProvider.Structures)
            {
                await LoadStructureAsync(i);
            }
        }

        private async Task LoadStructureAsync(Structure structure)
        {
            try
            {
                // A failure here leaves the structure without a view model and is not reported.
                var vm = await StructureMap3DxViewModel.CreateAsync(structure, _parentGroupLayer);
                lock (_viewModelsLock)
                {
                    _viewModels.Add(vm);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The provider events are unsubscribed, the per-structure view models are disposed and
        /// the group layer is removed.
        /// </summary>
        public void Dispose()
        {
            StructuresProvider.StructureAdded -= OnStructureAdded;
            StructuresProvider.StructureRemoved -= OnStructureRemoved;
            lock (_viewModelsLock)
            {
                // Disposing under the lock keeps a queued removal from changing the list during
                // the iteration.
                _viewModels.ForEach(i => i.Dispose());
                _viewModels.Clear();
            }
            _parentGroupLayer.Dispose();
        }
    }

    public class StructureMap3DxViewModel : IDisposable
    {
        private readonly GroupLayer _parentGroupLayer;
        private DataLayer _structureDataLayer;

        /// <summary>Initializes a new instance of the <see cref="StructureMap3DxViewModel"/> class.</summary>
        public static async Task<StructureMap3DxViewModel> CreateAsync(Structure structure, GroupLayer parentLayer)
        {
            // A constructor cannot await, so the factory builds the instance and awaits LoadAsync
            // before returning it.
            var instance = new StructureMap3DxViewModel(structure, parentLayer);
            await instance.LoadAsync();

            return instance;
        }

        private StructureMap3DxViewModel(Structure structure, GroupLayer parentGroupLayer)
        {
            Structure = structure;
            _parentGroupLayer = parentGroupLayer;

            // Subscribing here means a Changed event can start a reload even before the first load
            // from CreateAsync completes.
            structure.Changed += OnStructureChangedAsync;
        }

        public Structure Structure { get; }

        private static ModelPositioning GetModelPositioning(Structure structure)
        {
            // Example: easting 500000, northing 6700000 and elevation -120 give the point (500000,
            // 6700000, -120). The second point is the default origin, the scale is 1.0, and the
            // angles are heading, pitch and roll in decimal degrees.
            return new ModelPositioning(
                new Point3D(structure.Projected2D.Easting.Projected2DValue, structure.Projected2D.Northing.Projected2DValue, structure.Elevation.ElevationValue),
                new Point3D(),
                1.0,
                structure.Heading.DecimalDegrees,
                structure.Pitch.DecimalDegrees,
                structure.Roll.DecimalDegrees
            );
        }

        private async Task LoadAsync()
        {
            try
            {
                // Passes the structure and its 3D model file, plus three callbacks. The
                // positioning callback reads the structure's current values when invoked, another
                // disposes whatever data layer is held at that moment, and the last stores the
                // data layer handed back.
                await _parentGroupLayer.AddDataLayerAsync(Structure,
                    Structure.Model3DFile,
                    () => { return GetModelPositioning(Structure); },
                    () =>
                    {
                        _structureDataLayer?.Dispose();
                    },
                    dataLayer => { _structureDataLayer = dataLayer; },
                    Colors.Yellow,
                    2.0,
                    null);
            }
            catch (Exception ex)
            {
                // Load failures are only traced, with the structure Id and the exception message.
                Trace.WriteLine($"Failed to load structure {Structure.Id} model {ex.Message}");
            }
        }

        /// <summary>
        /// This async void handler reruns LoadAsync for the whole model on every Changed event, and
        /// no caller waits for it.
        /// </summary>
        private async void OnStructureChangedAsync(object sender, EventArgs e)
        {
            try
            {
                await LoadAsync();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            Structure.Changed -= OnStructureChangedAsync;
            // The data layer is null if no load ever delivered one, so the call is
            // null-conditional.
            _structureDataLayer?.Dispose();
        }
    }
}
