/*
 * Keeps one PipelinesMap3DViewModel for each 3D map. The constructor builds one for each map
 * already in Map3DCollection.Instance. Another is added whenever the base reports a new map. When
 * a map is removed, its model is disposed and dropped. Dispose disposes every model.
 */
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelineMap3DCollectionViewModel: Map3DCollectionViewModel
    {
        private IPipelineService pipelineService;
        private List<PipelinesMap3DViewModel> mapModels;

        public PipelineMap3DCollectionViewModel(IPipelineService pipelineService)
        {
            this.pipelineService = pipelineService;

            mapModels = new List<PipelinesMap3DViewModel>();

            foreach (var map3D in Map3DCollection.Instance)
                AddMap(map3D);
        }

        protected override void OnMapAdded(Map3D map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(Map3D map3D)
        {
            // The model is matched by map reference, and only the first match is removed.
            var mapModel = mapModels.FirstOrDefault(i => i.Map3D == map3D);

            if (mapModel != null)
            {
                mapModel.Dispose();
                mapModels.Remove(mapModel);
            }
        }

        private void AddMap(Map3D map3D)
        {
            // If construction throws, the map gets no model, and a later removal of that map finds
            // nothing.
            try
            {
                var mapModel = new PipelinesMap3DViewModel(map3D, pipelineService);

                mapModels.Add(mapModel);
            }
            catch { }
        }

        public override void Dispose()
        {
            base.Dispose();

            foreach (var mapModel in mapModels)
                mapModel.Dispose();

            mapModels.Clear();
        }
    }
}
