/*
 * Adds contour overlays to maps. A collection view model creates one "Contours" map layer per map.
 * Each layer tracks the DTMs offered by a DTM provider, and each DTM with a contour configuration
 * gets an entity layer that draws its contour polylines and elevation labels. Contour levels
 * alternate between the configuration's even and odd styles for line colour, dash, thickness,
 * opacity and labels. DTM added and removed events, projection changes and configuration changes
 * rebuild the affected pieces, queued through dispatcher calls. Disposal runs top-down: the
 * collection disposes each layer view model, which unsubscribes from the provider and clears its
 * map layer.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.DTM;
using ElleVo.Surface.SqlSurface.Models;
using System.Collections.Generic;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Windows;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics.Extensions;
using ElleVo.Geodetics;
using System.Windows.Media;
using ElleVo.Common.Units;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    /// <summary>
    /// Keeps one ContourMapLayerViewModel per map, covering the maps present at construction and
    /// those added later.
    /// </summary>
    public class ContourMapCollectionViewModel : MapCollectionViewModel
    {
        private IDtmProvider dtmProvider;

        public ContourMapCollectionViewModel(IDtmProvider dtmProvider)
        {
            this.dtmProvider = dtmProvider;

            // ToArray takes a snapshot, so the loop covers only the maps present now; maps added
            // later arrive through OnMapAdded.
            foreach (var m in MapCollection.Instance.ToArray())
            {
                AddMap(m);
            }
        }

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        /// <summary>
        /// Any exception while creating or adding the layer is swallowed, so that map gets no
        /// contour view model and the other maps continue.
        /// </summary>
        private void AddMap(Map map)
        {
            try
            {
                var mapLayer = map.CreateMapLayer("Contours");
                // Z index 6 sets where the contours sit in the map's layer stack relative to other
                // layers.
                mapLayer.ZIndex = 6;
                map.AddLayer(mapLayer);

                ViewModels.Add(new ContourMapLayerViewModel(mapLayer, dtmProvider));
            }
            catch { }
        }

        /// <summary>
        /// Disposes each layer view model, which detaches it from the DTM provider's events.
        /// </summary>
        public override void Dispose()
        {
            foreach (var vm in this.ViewModels)
            {
                vm.Dispose();
            }
        }

    }

    /// <summary>
    /// Holds one ContourMapEntityLayerViewModel per loaded DTM on a single map layer. They are kept
    /// in vmList so they can be found by DTM id when a DTM is removed or the projection changes.
    /// </summary>
    public class ContourMapLayerViewModel : MapLayerViewModel
    {
        #region Fields

        private Dispatcher dispatcher;
        private IDtmProvider dtmProvider;
        private List<ContourMapEntityLayerViewModel> vmList;

        #endregion

        #region Constructor(s)

        public ContourMapLayerViewModel(MapLayer mapLayer, IDtmProvider dtmProvider)
            : base(mapLayer)
        {
            this.dtmProvider = dtmProvider;
            // These subscriptions are undone in Dispose. Without that, the provider would keep
            // referencing this view model and keep calling it.
            this.dtmProvider.DtmAdded += OnDtmAdded;
            this.dtmProvider.DtmRemoved += OnDtmRemoved;
            // Read from the running WPF application, so construction requires Application.Current
            // to exist.
            this.dispatcher = Application.Current.Dispatcher;
            vmList = new List<ContourMapEntityLayerViewModel>();
            LoadDtms();
        }

        #endregion

        #region Overides of MapLayerViewModel

        public override XName XName => "Contours";

        #endregion

        #region Methods

        /// <summary>
        /// Contour configurations come from the IoC container. If no IContourProvider is
        /// registered, nothing is loaded.
        /// </summary>
        private void LoadDtms()
        {
            var contourConfigService = IoC.Get<IContourProvider>();
            if (contourConfigService != null)
            {
                foreach (IDtm dtm in dtmProvider.Dtms)
                {
                    LoadDtm(dtm, contourConfigService);
                }
            }
        }

        /// <summary>
        /// Removes the view model of every DTM the provider currently lists. DTMs without a loaded
        /// view model are skipped by UnloadDtm.
        /// </summary>
        private void UnloadDtms()
        {
            var contourConfigService = IoC.Get<IContourProvider>();
            if (contourConfigService != null)
            {
                foreach (IDtm dtm in dtmProvider.Dtms)
                {
                    UnloadDtm(dtm);
                }
            }
        }

        private void LoadDtm(IDtm dtm, IContourProvider service)
        {
            try
            {
                // Only DTMs whose horizontal CRS code matches the working CRS are drawn. Their
                // points are projected through the current projection; other DTMs are skipped
                // silently.
                if (dtm.HorizontalCrs.CrsCode == Geodesy.Instance.Working.CrsCode)
                {
                    // A DTM without a contour configuration gets no entity layer. Exceptions here
                    // are swallowed, so one failing DTM does not stop the others from loading.
                    var contourConfig = service.GetContourConfiguration(dtm.Id);
                    if (contourConfig != null)
                    {
                        var entityLayer = CreateEntityLayer(dtm.Name, dtm.Id);
                        vmList.Add(new ContourMapEntityLayerViewModel(entityLayer, contourConfig));
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Matches by id because each configuration was fetched with its DTM's id. The entity layer
        /// is removed from the map layer before the view model is disposed.
        /// </summary>
        private void UnloadDtm(IDtm dtm)
        {
            var vm = vmList.FirstOrDefault(i => i.Config.Id == dtm.Id);
            if (vm == null) return;
            MapLayer.RemoveLayer(vm.EntityLayer);
            vmList.Remove(vm);
            RemoveMapEntityLayerViewModel(vm);
            vm.Dispose();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A projection change invalidates every projected point, so all DTMs are unloaded and
        /// loaded again. The CRS check in LoadDtm then decides which DTMs still qualify.
        /// </summary>
        protected override void OnProjectionChanged(object sender, EventArgs<int> e)
        {
            BeginInvoke(() =>
            {
                UnloadDtms();
                LoadDtms();
            });
            base.OnProjectionChanged(sender, e);
        }

        /// <summary>
        /// LoadDtms at construction loads every listed DTM, but a DTM added later is loaded only
        /// when its Display flag is set.
        /// </summary>
        private void OnDtmAdded(object sender, IDtm dtm)
        {
            BeginInvoke(() =>
            {
                if (dtm != null && dtm.Display)
                {
                    var contourConfigService = IoC.Get<IContourProvider>();
                    if (contourConfigService != null)
                    {
                        LoadDtm(dtm, contourConfigService);
                    }
                }
            });
        }

        /// <summary>
        /// Null DTMs and DTMs with no loaded view model are ignored.
        /// </summary>
        private void OnDtmRemoved(object sender, IDtm dtm)
        {
            BeginInvoke(() =>
            {
                if (dtm != null)
                {
                    var vm = vmList.FirstOrDefault(i => i.Config.Id == dtm.Id);
                    if (vm != null)
                    {
                        vm.Dispose();
                        MapLayer.RemoveLayer(vm.EntityLayer);
                        vmList.Remove(vm);
                        RemoveMapEntityLayerViewModel(vm);
                    }
                }
            });
        }
        #endregion

        #region Methods

        /// <summary>
        /// Redraws only the contour entity layers among the base class's entity layer view models.
        /// </summary>
        public void Redraw()
        {
            foreach (var vm in mapEntityLayerViewModels.OfType<ContourMapEntityLayerViewModel>())
            {
                vm.Redraw();
            }
        }

        /// <summary>
        /// Unsubscribes first so no DTM event can queue work against a layer being torn down, then
        /// clears the map layer.
        /// </summary>
        public override void Dispose()
        {
            dtmProvider.DtmAdded -= OnDtmAdded;
            dtmProvider.DtmRemoved -= OnDtmRemoved;
            base.Dispose();
            MapLayer.Clear();
        }
        #endregion
    }


    /// <summary>
    /// Draws one DTM's contours: one polyline entity per contour segment and two label group
    /// entities, one for even levels and one for odd. All of them are rebuilt whenever the
    /// configuration raises Changed.
    /// </summary>
    public class ContourMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        #region Fields

        private MapTextGroupEntityEx evenContourLabelsEntity;
        private MapTextGroupEntityEx oddContourLabelsEntity;
        /// <summary>
        /// Kept separately from the map entities so Clear can remove exactly the polylines this
        /// view model added.
        /// </summary>
        private List<MapPolylineEntity> evenContourPolylineEntities = new List<MapPolylineEntity>();
        private List<MapPolylineEntity> oddContourPolylineEntities = new List<MapPolylineEntity>();

        #endregion


        #region Constructor(s)

        /// <summary>
        /// Subscribes before building so later configuration changes trigger a rebuild.
        /// CreateEntities must run before Load because Load assigns text items to the label
        /// entities it creates.
        /// </summary>
        public ContourMapEntityLayerViewModel(MapEntityLayer entityLayer, ContourConfiguration config)
            : base(entityLayer)
        {
            
            Config = config;
            config.Changed += OnContoursChanged;
            CreateEntities();
            Load();
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public ContourConfiguration Config { get; set; }

        #endregion

        /// <summary>
        /// Removes every entity this view model added and empties the polyline lists; the label
        /// entity fields stay set.
        /// </summary>
        private void Clear()
        {
            RemoveMapEntity(evenContourLabelsEntity);
            RemoveMapEntity(oddContourLabelsEntity);

            foreach (var entity in evenContourPolylineEntities)
            {
                RemoveMapEntity(entity);
            }

            foreach (var entity in oddContourPolylineEntities)
            {
                RemoveMapEntity(entity);
            }

            evenContourPolylineEntities.Clear();
            oddContourPolylineEntities.Clear();
        }

        #region Methods

        /// <summary>
        /// When contours are disabled, only the clearing happens and no new label entities are
        /// made.
        /// </summary>
        private void CreateEntities()
        {
            Clear();
            if (Config.ContoursEnabled)
            {
                var configureViewModel = new ConfigureMapViewModel(entityLayer.Map);

                // MinimumScale 0.05 hides the labels below that map scale (see
                // MapTextGroupEntityEx.Render). The background uses the map's configured
                // background colour.
                evenContourLabelsEntity = new MapTextGroupEntityEx(entityLayer.Map) { MinimumScale = 0.05, Background = configureViewModel != null ? new SolidColorBrush(configureViewModel.BackgroundColor) : Brushes.Black, Opacity = Config.Graphics.EvenContourConfig.Opacity };
                evenContourLabelsEntity.Text = new TextConfig() { Color = Config.Graphics.EvenContourConfig.Text.Color, Size = Config.Graphics.EvenContourConfig.Text.Size };
                oddContourLabelsEntity = new MapTextGroupEntityEx(entityLayer.Map) { MinimumScale = 0.05, Background = configureViewModel != null ? new SolidColorBrush(configureViewModel.BackgroundColor) : Brushes.Black, Opacity = Config.Graphics.OddContourConfig.Opacity };
                oddContourLabelsEntity.Text = new TextConfig() { Color = Config.Graphics.OddContourConfig.Text.Color, Size = Config.Graphics.OddContourConfig.Text.Size };
         

                AddMapEntity(evenContourLabelsEntity);
                AddMapEntity(oddContourLabelsEntity);

            }
        }

        /// <summary>
        /// Each point goes through ToProjected2D and then Projection.ProjectToMap. All style values
        /// come from the even contour configuration, with a dash offset of 0.
        /// </summary>
        private MapPolylineEntity CreateEvenPolylineEntity(PointCollection points)
        {
            return new MapPolylineEntity(EntityLayer.Map)
            {
                Points = points.Select(s => Projection.ProjectToMap(s.ToProjected2D())).ToList(),
                Foreground = new SolidColorBrush(Config.Graphics.EvenContourConfig.Line.Color),
                Stroke = new SolidColorBrush(Config.Graphics.EvenContourConfig.Line.Color),
                DashStyle = new DashStyle(Config.Graphics.EvenContourConfig.Line.DashArray, 0),
                Thickness = Config.Graphics.EvenContourConfig.Line.Thickness,
                Opacity = Config.Graphics.EvenContourConfig.Opacity,
            };
        }

        private MapPolylineEntity CreateOddPolylineEntity(PointCollection points)
        {
            return new MapPolylineEntity(EntityLayer.Map)
            {
                Points = points.Select(s => Projection.ProjectToMap(s.ToProjected2D())).ToList(),
                Foreground = new SolidColorBrush(Config.Graphics.OddContourConfig.Line.Color),
                Stroke = new SolidColorBrush(Config.Graphics.OddContourConfig.Line.Color),
                DashStyle = new DashStyle(Config.Graphics.OddContourConfig.Line.DashArray, 0),
                Thickness = Config.Graphics.OddContourConfig.Line.Thickness,
                Opacity = Config.Graphics.OddContourConfig.Opacity
            };
        }

        /// <summary>
        /// Adding to the list as well as to the map lets Clear remove the entity later.
        /// </summary>
        private void AddEvenPolyline(MapPolylineEntity entity)
        {
            evenContourPolylineEntities.Add(entity);
            AddMapEntity(entity);
        }

        private void AddOddPolyline(MapPolylineEntity entity)
        {
            oddContourPolylineEntities.Add(entity);
            AddMapEntity(entity);
        }

        private void Load()
        {
            if (Config != null && Config.ContoursEnabled && Config.Contours != null)
            {
                // Sorting by elevation (Item1) puts segments of the same level next to each other,
                // which the parity count below depends on.
                var sortedContours = Config.Contours.OrderBy(i => i.Item1);

                if (sortedContours != null)
                {
                    var evenText = new List<MapText>();
                    var oddText = new List<MapText>();
                    // i counts distinct levels, so even or odd styling is decided per level rather
                    // than per segment.
                    var i = 0;
                    var prevContour = 0.0;
                    foreach (var contour in sortedContours)
                    {
                        // A repeated level undoes the coming increment, so every segment of one
                        // level shares a parity. Example: levels -20, -10, -10, 0 give i = 0, 1,
                        // 1, 2, styled even, odd, odd, even.
                        if (prevContour == contour.Item1) 
                            i--;

                        var segmentPoints = new PointCollection(contour.Item2);

                        // The label is anchored at the middle point of the segment.
                        var mpIndex = (segmentPoints.Count / 2);
                        if (i % 2 == 0)
                        {
                            if (Config.Graphics.EvenContourConfig.IsVisible)
                                AddEvenPolyline(CreateEvenPolylineEntity(segmentPoints));
                        }
                        else
                        {
                            if (Config.Graphics.OddContourConfig.IsVisible)
                                AddOddPolyline(CreateOddPolylineEntity(segmentPoints));
                        }
                        // Only segments with more than 20 points get a label. Example: with 21
                        // points, mpIndex is 10 and the second point is index 15, both in range.
                        // This pair sets the label's position and rotation.
                        if (segmentPoints.Count > 20)
                        {
                            var p1 = segmentPoints[mpIndex];
                            var p2 = segmentPoints[mpIndex + 5];
                            Point mp;
                            double textAngle;
                            MapTextEntity.ComputeMidPointAndTextRotation(p1, p2, out mp, out textAngle);
                            
                            // The label shows the absolute elevation with the unit symbol, centred
                            // on the midpoint and rotated along the line.
                            var text = new MapText()
                            {
                                Text = string.Format("{0} {1}", Math.Abs(contour.Item1), Length.ElevationUnit.Symbol),
                                MapOrigin = Projection.RealToMap(mp),
                                RotationAngle = textAngle,
                                TextPosition = PositionOrigin.Center
                            };

                            if (i % 2 == 0)
                            {
                                if (Config.Graphics.EvenContourConfig.Text.IsVisible)
                                    evenText.Add(text);
                            }
                            else
                            {
                                if (Config.Graphics.OddContourConfig.Text.IsVisible)
                                    oddText.Add(text);
                            }
                        }

                        prevContour = contour.Item1;
                        i++;
                    }

                    // Labels are replaced as a whole on each load. A hidden text style leaves its
                    // list empty.
                    evenContourLabelsEntity.TextItems = evenText;
                    oddContourLabelsEntity.TextItems = oddText;
                }

                Redraw();
            }
        }

        /// <summary>
        /// Renders only when there is at least one polyline or label to draw.
        /// </summary>
        public void Redraw()
        {
            if (evenContourPolylineEntities.Any() ||
                oddContourPolylineEntities.Any() ||
                (evenContourLabelsEntity.TextItems != null && evenContourLabelsEntity.TextItems.Any()) ||
                (oddContourLabelsEntity.TextItems != null && oddContourLabelsEntity.TextItems.Any()))
                RenderLayer();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Queued on the dispatcher without blocking the caller. A configuration whose Contours is
        /// null is only cleared; otherwise entities and polylines are rebuilt from scratch.
        /// </summary>
        private void OnContoursChanged(object sender, EventArgs e)
        {
            currentDispatcher?.InvokeWithoutBlocking(() =>
            {
                if (Config != null && Config.Contours == null)
                {
                    Clear();
                    return;
                }
                CreateEntities();
                Load();
            });
        }

        #endregion

        #region Overrides of MapEntityLayerViewModel

        /// <summary>
        /// Clears the map entities, then unsubscribes so no rebuild stays attached to a disposed
        /// layer.
        /// </summary>
        public override void Dispose()
        {
            Clear();
            Config.Changed -= OnContoursChanged;
            base.Dispose();
        }

        #endregion
    }

    /// <summary>
    /// A text group entity that draws each label over a background brush.
    /// </summary>
    public class MapTextGroupEntityEx : MapTextGroupEntity
    {
        /// <summary>
        /// The load helper and tag arguments are not forwarded; null is passed for both. Background
        /// starts black until a caller sets it.
        /// </summary>
        public MapTextGroupEntityEx(Map map, Helpers loadHelper = null, object tag = null) : base(map, null, null)
        {
            Background = Brushes.Black;
        }

        public Brush Background { get; set; }
        public override void Render(double scale)
        {
            // Opening and closing the drawing context without drawing empties the visual. Labels
            // therefore vanish when culled, below MinimumScale or with no items.
            if (IsCulled || scale < MinimumScale || TextItems == null)
            {
                using (RenderOpen()) { }
            }
            else
            {
                using (var dc = RenderOpen())
                {
                    foreach (var text in TextItems)
                    {
                        if (!string.IsNullOrWhiteSpace(text.Text))
                        {
                            // Blank texts and texts whose origin lies outside CullRect are
                            // skipped, and the text size is divided by the current scale.
                            if (CullRect.Contains(text.MapOrigin) && Text.IsVisible)
                                DrawText(dc, MapToView(text.MapOrigin), text.Text, Text.Size / scale, text.RotationAngle, text.TextPosition, Text.Typeface, Text.Brush, 1.0, 0.0, TextAlignment.Center, Background);
                        }
                    }
                }
            }
        }
    }
}
