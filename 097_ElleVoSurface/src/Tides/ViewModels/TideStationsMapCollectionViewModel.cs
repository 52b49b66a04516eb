/*
 * Adds a "Tide Stations" layer to each map: the constructor covers maps already in
 * MapCollection.Instance, and OnMapAdded covers maps added later. Each layer is built on the
 * application dispatcher at z-index 6 without hit testing and added to its map. It is then wrapped
 * in a TideStationsMapLayerViewModel, together with any saved element whose name matches that view
 * model's SerializationName. Dispose disposes each layer view model before the base.
 */
using System.Linq;

namespace ElleVo.Surface.Tides.ViewModels
{
    public class TideStationsMapCollectionViewModel : ElleVo.Maps.MapCollectionViewModel
    {
        private ElleVo.Surface.Tides.Models.ITideService service;

        public TideStationsMapCollectionViewModel(ElleVo.Surface.Tides.Models.ITideService service)
        {
            this.service = service;
            // Iterates a snapshot array, so changes to the shared collection during the loop do
            // not invalidate it.
            foreach (var map in ElleVo.Maps.MapCollection.Instance.ToArray())
            {
                AddMap(map);
            }
        }

        public override void Dispose()
        {
            foreach (var vm in ViewModels)
            {
                vm.Dispose();
            }
            base.Dispose();
        }

        protected override void OnMapAdded(ElleVo.Maps.Map map)
        {
            AddMap(map);
        }

        private void AddMap(ElleVo.Maps.Map map)
        {
            try
            {
                // A failure caught below leaves that map without a tide layer.
                ElleVo.Common.Extensions.DispatcherExtensions.InvokeWithoutBlocking(System.Windows.Application.Current.Dispatcher, () =>
                {
                    var layer = map.CreateMapLayer("Tide Stations");
                    layer.ZIndex = 6;
                    layer.IsHitTestVisible = false;
                    map.AddLayer(layer);
                    System.Xml.Linq.XElement dataSets = null;
                    if (map.MapLayerXElements is not null)
                    {
                        dataSets = map.MapLayerXElements.FirstOrDefault(l => l.Name == TideStationsMapLayerViewModel.SerializationName);
                    }
                    ViewModels.Add(new TideStationsMapLayerViewModel(layer, service, dataSets));
                });
            }
            catch
            {
                // ignore passively
            }
        }
    }
}
