/*
 * Map entity layer that draws one tide station as an orange diamond at its projected position,
 * labeled with the station name. It listens to the service's StationChanged event, and a station
 * with the same id replaces the stored one. For every event, the layer name is then synced to the
 * stored station's name and the entity is moved, relabeled and rendered again through the
 * dispatcher. Dispose unhooks the event, clears the layer and drops the station.
 */
using ElleVo.Common.Extensions;

namespace ElleVo.Surface.Tides.ViewModels
{
    public class TideStationEntityLayerViewModel : ElleVo.Maps.ViewModels.MapEntityLayerViewModel
    {
        /// <summary>
        /// The single symbol for this station; Redraw updates it in place rather than replacing it.
        /// </summary>
        private ElleVo.Maps.MapLabeledSymbolEntity entity;

        private ElleVo.Surface.Tides.Models.ITideService service;

        private ElleVo.NavViewCore.Tides.TideStation station;

        internal const string SerializationName = "DataSet";

        public TideStationEntityLayerViewModel(
            ElleVo.Maps.MapEntityLayer mapLayer,
            ElleVo.NavViewCore.Tides.TideStation station,
            ElleVo.Surface.Tides.Models.ITideService service,
            System.Xml.Linq.XElement dataSetXElement = null)
            : base(mapLayer)
        {
            // Assigned before the entity is built because GetLabel reads the station.
            Station = station;
            this.service = service;
            // UniqueName is this first station object; Redraw later changes only the origin and
            // the label.
            entity = new ElleVo.Maps.MapLabeledSymbolEntity(mapLayer.Map)
            {
                Origin = ElleVo.Maps.Projection.ProjectToMap(station.Geographic2D),
                Label = GetLabel(),
                SymbolType = ElleVo.Maps.EntitySymbolType.Diamond,
                MinimumScale = 0.01,
                LabelMinimumScale = 0.01,
                Stroke = System.Windows.Media.Brushes.Orange,
                Foreground = System.Windows.Media.Brushes.OrangeRed,
                UniqueName = station
            };

            AddMapEntity(entity);
            // The handler is detached from the service in Dispose.
            service.StationChanged += OnStationChanged;

            // The first render runs directly; later renders from Redraw go through the dispatcher.
            RenderLayer();
        }

        private string GetLabel()
        {
            return station.Name;
        }

        private void OnStationChanged(object sender, ElleVo.Common.Events.EventArgs<ElleVo.NavViewCore.Tides.TideStation> e)
        {
            // The station is null once Dispose has run.
            if (station == null)
            {
                return;
            }

            // Events for other stations skip this step but still reach the name check and Redraw.
            if (e.Value.TideStationId == station.TideStationId)
            {
                Station = e.Value;
            }

            if (LayerName != station.Name)
            {
                LayerName = station.Name;
            }

            Redraw();
        }

        private ElleVo.NavViewCore.Tides.TideStation Station
        {
            get
            {
                return station;
            }

            set
            {
                if (station != value)
                {
                    station = value;
                }
            }
        }

        private void OnChanged(object sender, System.EventArgs e)
        {
            if (LayerName != station.Name)
            {
                LayerName = station.Name;
            }
            Redraw();
        }

        private void Redraw()
        {
            entity.Origin = ElleVo.Maps.Projection.ProjectToMap(station.Geographic2D);
            entity.Label = GetLabel();
            // Origin and label are set on the calling thread, then RenderLayer is handed to
            // currentDispatcher through InvokeWithoutBlocking.
            currentDispatcher.InvokeWithoutBlocking(() => RenderLayer());
        }

        private void ClearAll()
        {
            entityLayer.Clear();
        }

        public override System.Xml.Linq.XName XName
        {
            get
            {
                return SerializationName;
            }
        }

        public override void Dispose()
        {
            service.StationChanged -= OnStationChanged;
            ClearAll();
            // Cleared after ClearAll; an event already in flight sees a null station and is ignored.
            Station = null;
            base.Dispose();
        }
    }
}
