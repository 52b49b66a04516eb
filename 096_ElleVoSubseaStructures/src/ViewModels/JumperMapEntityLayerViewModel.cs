/*
 * Draws a jumper as one silver polyline on a map layer, labelled with its name. The constructor
 * builds the entity, renders once and then listens to the jumper's Changed event, on which Redraw
 * reprojects the points and re-renders the layer. Dispose removes that handler.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using System.Linq;
    using System.Windows.Media;
    using System.Xml.Linq;
    using Common.Coordinates;
    using Maps;
    using Maps.ViewModels;
    using Models;

    public class JumperMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        private const double TextEmSize = 9;

        private Jumper _jumper;
        private MapPolylineEntity _jumperPolylineEntity;

        internal const string SerializationName = "Jumper";

        public static JumperMapEntityLayerViewModel Create(Jumper jumper, MapEntityLayer entityLayer)
        {
            return new JumperMapEntityLayerViewModel(jumper, entityLayer);
        }

        protected JumperMapEntityLayerViewModel(Jumper jumper, MapEntityLayer entityLayer)
            : base(entityLayer)
        {
            entityLayer.Opacity = 0.8;

            _jumper = jumper;
            JumperMapEntityLayerViewModel jumperMapEntityLayerViewModel = this;
            // The label sits halfway along the line, anchored bottom-right; MinimumScale is set
            // just after construction.
            MapPolylineEntity mapPolylineEntity = new MapPolylineEntity(entityLayer.Map)
            {
                Thickness = 2,
                TextPositionOnLine = 0.5,
                TextPosition = PositionOrigin.BottomRight,
                Stroke = GetBrushFromJumper(jumper)
            };
            mapPolylineEntity.MinimumScale = 0.1;
            jumperMapEntityLayerViewModel._jumperPolylineEntity = mapPolylineEntity;
            AddMapEntity(_jumperPolylineEntity);
            Redraw();

            // The jumper holds a reference to this view model through this handler until Dispose
            // removes it.
            jumper.Changed += OnJumperChanged;
        }

        private void OnJumperChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Any exception from projecting or rendering is swallowed and never reaches
                // whoever raised Changed.
                Redraw();
            }
            catch
            {
            }
        }

        internal void Redraw()
        {
            UpdateJumperVisual();
            entityLayer.Render();
        }

        private void UpdateJumperVisual()
        {
            // Each geographic coordinate is projected to map space; an empty coordinate list gives
            // an empty polyline.
            _jumperPolylineEntity.Points = _jumper.Coordinates.Select(jumperPoint => Projection.ProjectToMap(jumperPoint.Geographic2D)).ToList();
            _jumperPolylineEntity.Stroke = GetBrushFromJumper(_jumper);
            // A null or whitespace-only name becomes an empty label.
            _jumperPolylineEntity.Text = !string.IsNullOrWhiteSpace(_jumper.Name) ? _jumper.Name : string.Empty;
        }

        private static SolidColorBrush GetBrushFromJumper(Jumper jumper)
        {
            // The jumper argument is not read; every jumper gets Silver.
            return Brushes.Silver;
        }

        public override XName XName
        {
            get { return SerializationName; }
        }

        public override void Dispose()
        {
            _jumper.Changed -= OnJumperChanged;
            base.Dispose();
        }
    }
}
