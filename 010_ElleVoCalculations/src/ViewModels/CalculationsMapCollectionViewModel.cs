/*
 * Gives every map in the shared map collection a "Calculations" layer and a matching
 * CalculationsMapLayerViewModel. This happens both for maps present at construction and for maps
 * added later through the OnMapAdded override. Each layer sits at z-index 100 and receives any
 * saved "Calculations" XML element its map carries.
 */
using System.Linq;
using System.Xml.Linq;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Calculations.ViewModels
{
    public class CalculationsMapCollectionViewModel : MapCollectionViewModel
    {
        private ICalculationProvider calculationProvider;

        public CalculationsMapCollectionViewModel(ICalculationProvider calculationProvider)
        {
            this.calculationProvider = calculationProvider;

            // ToArray takes a copy, so the loop runs over the maps present at this moment.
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
            var mapLayer = map.CreateMapLayer(Strings.Calculations, null);

            mapLayer.ZIndex = 100;

            map.AddLayer(mapLayer);

            XElement xml = null;

            if (map.MapLayerXElements != null)
            {
                // Stays null when the map has no layer elements or none is named Calculations, and
                // the layer view model then receives null.
                xml = map.MapLayerXElements.FirstOrDefault(l => l.Name == "Calculations");
            }

            ViewModels.Add(new CalculationsMapLayerViewModel(mapLayer, calculationProvider, xml));
        }

    }
}
