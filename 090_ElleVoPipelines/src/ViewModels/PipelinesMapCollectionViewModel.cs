/*
 * Puts a Pipelines map layer, with a PipelinesMapLayerViewModel over it, on each map. Maps that
 * exist at construction are handled in the constructor, and later maps through OnMapAdded.
 */
using ElleVo.Pipelines.LocalizedResources;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System.Linq;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelinesMapCollectionViewModel : MapCollectionViewModel
    {
        private IPipelineService pipelineService;

        public PipelinesMapCollectionViewModel(IPipelineService pipelineService)
        {
            this.pipelineService = pipelineService;

            // Create a layer per current map, and add a vm for each layer
            foreach (var map in MapCollection.Instance.ToArray())
            {
                AddMap(map);
            }
        }

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        private void AddMap(Map map)
        {
            var mapLayer = map.CreateMapLayer(Strings.Pipelines);
            mapLayer.ZIndex = 70;
            // The layer is made hit-test visible so pipeline graphics drawn on it can receive
            // mouse input.
            mapLayer.IsHitTestVisible = true;
            map.AddLayer(mapLayer);

            base.ViewModels.Add(new PipelinesMapLayerViewModel(mapLayer, pipelineService));
        }

        protected void ProjectConfigurationChanged()
        {
            // Raises Changed on every pipeline. Listeners such as the layer view models then
            // re-evaluate whether each pipeline's layer should exist.
            foreach (var pipeline in pipelineService.Pipelines)
            {
                pipeline.NotifyChanged();
            }
        }
    }
}
