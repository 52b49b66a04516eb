/*
 * Keeps one StructuresMap3DxViewModel per Map3Dx map control. One is created for each control
 * already in Map3DxCollection.Instance at construction and for each control added later. When its
 * control is removed, that model is disposed and dropped from the list.
 */
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.Models;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.SubseaStructures.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class StructuresMap3DxCollectionViewModel : Map3DxCollectionViewModel
    {
        private IStructuresService structuresService;
        private List<StructuresMap3DxViewModel> mapModels;

        public StructuresMap3DxCollectionViewModel(IStructuresService structuresService)
        {
            this.structuresService = structuresService;
            this.mapModels = new List<StructuresMap3DxViewModel>();

            foreach (MapControlModel map3D in Map3DxCollection.Instance)
                this.AddMap(map3D);
        }

        protected override void OnMapAdded(MapControlModel map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(MapControlModel map3D)
        {
            // Matching is by reference to the removed map control; a control with no model is
            // ignored.
            StructuresMap3DxViewModel model = mapModels.FirstOrDefault(i => i.Map3Dx == map3D);
            if (model != null)
            {
                model.Dispose();
                mapModels.Remove(model);
            }
        }

        private void AddMap(MapControlModel map3D)
        {
            try
            {
                // The structures service is passed to each per-map model, so each map gets its own
                // copy of the structures.
                StructuresMap3DxViewModel model = new StructuresMap3DxViewModel(map3D, structuresService);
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
