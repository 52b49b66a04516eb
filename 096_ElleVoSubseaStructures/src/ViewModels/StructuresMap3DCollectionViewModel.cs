/*
 * Keeps one StructuresMap3DViewModel per 3D map. One is created for each map already in
 * Map3DCollection.Instance at construction and for each map added later. When its map is removed,
 * that model is disposed and dropped from the list.
 */
using ElleVo.SubseaStructures.Models;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class StructuresMap3DCollectionViewModel : Map3DCollectionViewModel
    {
        private IStructuresService structuresService;
        private List<StructuresMap3DViewModel> mapModels;

        public StructuresMap3DCollectionViewModel(IStructuresService structuresService)
        {
            this.structuresService = structuresService;
            this.mapModels = new List<StructuresMap3DViewModel>();

            foreach (Map3D map3D in ElleVo.Maps3D.Map3DCollection.Instance)
                this.AddMap(map3D);
        }

        protected override void OnMapAdded(Map3D map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(Map3D map3D)
        {
            // A map with no model, for example one whose creation failed, is ignored on removal.
            StructuresMap3DViewModel model = mapModels.FirstOrDefault(i => i.Map3D == map3D);
            if (model != null)
            {
                model.Dispose();
                mapModels.Remove(model);
            }
        }

        private void AddMap(Map3D map3D)
        {
            try
            {
                // The structures service is passed as the provider of structures, so each map gets
                // its own subscription to it.
                StructuresMap3DViewModel model = new StructuresMap3DViewModel(map3D, structuresService);
                mapModels.Add(model);
            }
            catch
            {
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
