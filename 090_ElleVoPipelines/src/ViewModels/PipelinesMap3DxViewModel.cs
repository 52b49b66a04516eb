/*
 * Keeps a tube layer for each pipeline in every open 3D map. The collection view model creates one
 * PipelinesMap3DxViewModel per map, both for maps open at construction and for those added later,
 * and disposes it when its map is removed. Each per-map model adds a "Pipelines" group layer keyed
 * by the service Id, loads the existing pipelines in name order, and follows the service's add and
 * remove events on the UI dispatcher, keeping one PipelineMap3DxViewModel per pipeline Id. A
 * pipeline gets a tube only when it yields at least two valid 3D points, and HandlePipelineChange
 * updates the tube in place or rebuilds the entry when that condition flips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.Maps3DX;
using ElleVo.NavViewCore.Routes;
using ElleVo.Pipelines.Models;
using ElleVo.Maps.ViewModels;
using System.Threading.Tasks;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelinesMap3DxCollectionViewModel : Map3DxCollectionViewModel
    {
        private readonly IPipelineService pipelineService;
        /// <summary>
        /// One entry per map whose model was built; OnMapRemoved finds entries here by map.
        /// </summary>
        private readonly List<PipelinesMap3DxViewModel> mapModels = new List<PipelinesMap3DxViewModel>();


        public PipelinesMap3DxCollectionViewModel(IPipelineService pipelineService)
        {
            this.pipelineService = pipelineService;

            // Add maps that are already open
            foreach (var item in Map3DxCollection.Instance)
            {
                AddMap(item);
            }
        }

        protected override void OnMapAdded(MapControlModel map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(MapControlModel map3D)
        {
            var item = mapModels.FirstOrDefault(i => i.Map3Dx == map3D);
            if (item != null)
            {
                item.Dispose();
                mapModels.Remove(item);
            }
        }

        private void AddMap(MapControlModel map3D)
        {
            // If building the per-map model throws, the exception is swallowed and that map gets
            // no pipeline layer.
            try
            {
                var mapModel = new PipelinesMap3DxViewModel(map3D, pipelineService);
                mapModels.Add(mapModel);
            }
            catch
            {

            }
        }

        /// <summary>
        /// The base is disposed first, then every per-map model, which unhooks each one from the
        /// service.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            foreach (var mapModel in mapModels)
                mapModel.Dispose();

            mapModels.Clear();
        }
    }

    public class PipelinesMap3DxViewModel : IDisposable
    {
        private readonly IPipelineService pipelineService;
        private readonly GroupLayer layer;
        /// <summary>
        /// Keyed by pipeline Id. An entry may hold a null tube layer when its pipeline has fewer
        /// than two points.
        /// </summary>
        private readonly Dictionary<Guid, PipelineMap3DxViewModel> vmDictionary = new Dictionary<Guid, PipelineMap3DxViewModel>();

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="map3Dx">Map3D view model (not null)</param>
        /// <param name="pipelineService">pipeline service (not null)</param>
        public PipelinesMap3DxViewModel(MapControlModel map3Dx, IPipelineService pipelineService)
        {
            // Throws if called off the UI thread while an application exists, because the layer is
            // added and the events are hooked here.
            Application.Current?.Dispatcher.VerifyAccess();

            this.Map3Dx = map3Dx;
            this.pipelineService = pipelineService;
            this.layer = map3Dx.AddLayer(pipelineService.Id, "Pipelines");

            pipelineService.PipelineAdded += OnPipelineAdded;
            pipelineService.PipelineRemoved += OnPipelineRemoved;

            LoadPipelinesAsync();
        }

        public MapControlModel Map3Dx { get; }

        private void OnPipelineAdded(object sender, EventArgs<Pipeline> e)
        {
            // If value is null, there is nothing to do
            if (e.Value == null) return;

            // There is nothing to do if there is no dispatcher
            var dispatcher = Application.Current?.Dispatcher;
            // The dictionary is touched only through InvokeIfRequired on the dispatcher; with no
            // application the event is ignored.
            dispatcher?.InvokeIfRequired(() =>
            {
                // If it already exists, there is nothing to do
                if (vmDictionary.ContainsKey(e.Value.Id))
                {
                    return;
                }

                // Pipelines added through the service start with their tube selected.
                LoadPipelineAsync(e.Value, true);
            });
        }

        private void OnPipelineRemoved(object sender, EventArgs<Pipeline> e)
        {
            // If value is null, there is nothing to do
            if (e.Value == null) return;

            // There is nothing to do if there is no dispatcher
            var dispatcher = Application.Current?.Dispatcher;
            dispatcher?.InvokeIfRequired(() =>
            {
                // Dispose the view model if it exists
                if (vmDictionary.TryGetValue(e.Value.Id, out var vm))
                {
                    vm.Dispose();
                    vmDictionary.Remove(e.Value.Id);
                }
            });
        }

        private async Task LoadPipelinesAsync()
        {
            // Layers are added in pipeline name order.
            foreach (var pipeline in pipelineService.Pipelines
                .OrderBy(s => s.Name))
            {
                LoadPipelineAsync(pipeline);
            }
        }

        public void LoadPipelineAsync(Pipeline pipeline, bool isSelected = false)
        {
            Application.Current?.Dispatcher?.VerifyAccess();

            var points = GetPipelinePoints(pipeline);
            // Fewer than two points cannot form a tube, so no layer is made, but a view model is
            // still stored so HandlePipelineChange can find it and add the layer later.
            var pipelineLayer = points.Count < 2
                ? null
                : this.layer.AddTubeLayer(pipeline.Id, pipeline.Name, points, pipeline.Graphics3D.Diameter.Projected2DValue, pipeline.Graphics3D.LineColor);
            if (pipelineLayer != null) pipelineLayer.IsSelected = isSelected;

            var vm = new PipelineMap3DxViewModel(this, pipelineLayer, pipeline);

            vmDictionary.Add(pipeline.Id, vm);
        }

        public void HandlePipelineChange(Pipeline pipeline)
        {
            Application.Current?.Dispatcher?.VerifyAccess();

            if (pipeline == null) return;

            if (!vmDictionary.TryGetValue(pipeline.Id, out var vm)) return;

            var points = GetPipelinePoints(pipeline);

            // Whether a layer exists, compared with whether one is needed, picks the path: e.g. 1
            // point before and 5 now gives false against true, so the entry is disposed and
            // reloaded; 5 before and 6 now keeps the layer and updates it in place.
            var hadPipelineLayer = vm.PipelineLayer != null;
            var needPipelineLayer = points.Count >= 2;
            if (hadPipelineLayer == needPipelineLayer)
            {
                if (vm.Name != pipeline.Name)
                {
                    vm.Name = pipeline.Name;
                    if (vm.PipelineLayer != null) vm.PipelineLayer.Name = vm.Name;
                }

                vm.PipelineLayer?.UpdateTubeAttributes(points, pipeline.Graphics3D.Diameter.Projected2DValue, pipeline.Graphics3D.LineColor);
            }
            else
            {
                // Clear the current display data
                var isSelected = vm.PipelineLayer?.IsSelected ?? false;
                vm.Dispose();
                vmDictionary.Remove(pipeline.Id);

                // Load new
                LoadPipelineAsync(pipeline, isSelected);
            }
        }

        public List<Point3D> GetPipelinePoints(Pipeline pipeline)
        {
            var profile = pipeline.RouteProfile;
            var pipelinePoints = new List<Point3D>();

            // A hidden pipeline or one without a profile gives an empty list, so its tube is not
            // created or is removed.
            if (!pipeline.Graphics3D.IsVisible || profile == null)
            {
                return pipelinePoints;
            }

            var profilePoints = RouteProfile.GetProfile(profile.ProfileSegments);
            foreach (var item in profilePoints)
            {
                // Points lacking a valid plan position or elevation are skipped, so the tube can
                // have fewer points than the profile.
                if (!item.Projected2D.IsValid) continue;
                if (!item.Elevation.IsValid) continue;

                // X is easting, Y is northing and Z is elevation.
                pipelinePoints.Add(new Point3D(item.Projected2D.Easting.Projected2DValue, item.Projected2D.Northing.Projected2DValue, item.Elevation.ElevationValue));
            }

            return pipelinePoints;
        }

        public void Dispose()
        {
            // The handlers are unhooked before the view models are disposed, so later service
            // events no longer reach this map.
            pipelineService.PipelineAdded -= OnPipelineAdded;
            pipelineService.PipelineRemoved -= OnPipelineRemoved;

            foreach (var vm in vmDictionary.Values)
                vm.Dispose();

            vmDictionary.Clear();
        }
    }
}
