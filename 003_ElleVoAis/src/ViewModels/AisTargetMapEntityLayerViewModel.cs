/*
 * Draws each AIS target on a map entity layer through a render strategy that can be swapped out.
 * AisTargetMapEntityLayerViewModel owns the strategy and rebuilds it whenever the target's static
 * config changes. When a static config exists, a custom strategy draws a label, range rings, a
 * position history and configured 2D graphics. Otherwise a default strategy draws the target's CAD
 * shapes and its name. Both strategies subscribe to the target's Updated event in the shared base
 * class and re-render through the dispatcher of the thread that built them. SelectableAisTarget is
 * attached to the drawn entities and supplies a context menu for creating or editing the target's
 * graphics config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ElleVo.Ais.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Visualizations;

namespace ElleVo.Ais.ViewModels
{
    /// <summary>
    /// A map entity layer for one AIS target.
    /// </summary>
    internal class AisTargetMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        #region Private Declarations

        private readonly IAisTarget aisTarget;
        private readonly IAisService aisService;
        /// <summary>
        /// Replaced on every static config change. The previous instance is disposed first, so its
        /// entities leave the layer and its Updated subscription ends.
        /// </summary>
        private AisTargetRenderStrategy renderStrategy;

        #endregion Private declarations

        #region Constructor

        public AisTargetMapEntityLayerViewModel(IAisTarget aisTarget, IAisService aisService, MapEntityLayer entityLayer)
            : base(entityLayer)
        {
            this.aisTarget = aisTarget;
            this.aisService = aisService;

            // The first strategy is built before subscribing, so the initial drawing matches
            // whatever static config the target already has.
            UpdateRenderStrategy();

            aisTarget.StaticConfigChanged += OnStaticConfigChanged;
        }

        private void OnStaticConfigChanged(object sender, EventArgs e)
        {
            // Hands the rebuild to the layer's dispatcher instead of running it on the thread that
            // raised the config event.
            currentDispatcher.InvokeWithoutBlocking(UpdateRenderStrategy);
        }

        private void UpdateRenderStrategy()
        {
            try
            {
                // Disposing the old strategy removes its map entities and unhooks it from Updated
                // before the replacement adds its own.
                renderStrategy?.Dispose();
                var aisStaticConfig = aisTarget.AisStaticConfig;
                // A non-null static config selects the custom strategy; null falls back to the
                // default look.
                if (aisStaticConfig != null) 
                {
                    renderStrategy = new CustomAisTargetRenderStrategy(entityLayer, aisTarget, aisStaticConfig, aisService);
                }
                else
                {
                    renderStrategy = new DefaultAisTargetRenderStrategy(entityLayer, aisTarget, aisService);
                }
            }
            catch 
            { 
            }
        }

        #endregion Constructor

        /// <summary>
        /// Nothing is redrawn here; the strategies recompute map positions through Projection each
        /// time they render.
        /// </summary>
        public override void HandleProjectionChanged()
        {
        }

        /// <summary>
        /// Ends the config subscription and then disposes the strategy, which removes this target's
        /// entities from the layer and stops further redraws.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            aisTarget.StaticConfigChanged -= OnStaticConfigChanged;
            renderStrategy.Dispose();
        }
    }

    internal abstract class AisTargetRenderStrategy : IDisposable
    {
        /// <summary>
        /// A vehicle state this old or older does not count in HasValidVehiclePosition.
        /// </summary>
        private static readonly TimeSpan MaxVehicleAge = TimeSpan.FromSeconds(5 * 60.0); //5 minutes
        /// <summary>
        /// Captured in the constructor from the constructing thread; every Render triggered by
        /// Updated is sent through it.
        /// </summary>
        protected Dispatcher CurrentDispatcher;

        /// <summary>
        /// Renders the AIS target at the last known position, heading etc.
        /// </summary>
        protected abstract void Render();

        /// <summary>
        /// The strategy object handling rendering of one <see cref="IAisTarget"/>. Each <see cref="IAisTarget"/>
        /// rendering can be handled by a different strategy object.
        /// </summary>
        /// <param name="entityLayer"></param>
        /// <param name="aisTarget"></param>
        /// <param name="aisService"></param>
        protected AisTargetRenderStrategy(MapEntityLayer entityLayer, IAisTarget aisTarget, IAisService aisService)
        {
            EntityLayer = entityLayer;
            AisTarget = aisTarget;
            AisService = aisService;

            // Dispatcher.CurrentDispatcher belongs to the calling thread, so renders run on
            // whichever thread created the strategy.
            CurrentDispatcher = Dispatcher.CurrentDispatcher;

            // Both strategies share this one path from target updates to Render. The derived
            // constructors run after this line and draw once themselves.
            AisTarget.Updated += OnAisTargetChanged;
        }

        public IAisTarget AisTarget { get; }
        public IAisService AisService { get; }
        public MapEntityLayer EntityLayer { get; }

        /// <summary>
        /// Render is scheduled on the captured dispatcher rather than run on the event-raising
        /// thread. Any exception while scheduling is swallowed, so it does not reach the code
        /// raising Updated.
        /// </summary>
        protected void OnAisTargetChanged(object sender, EventArgs e)
        {
            try
            {
                CurrentDispatcher.InvokeWithoutBlocking(Render);
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Every entity a strategy adds goes through here, so each is culled against the layer's
        /// CullRect before the layer receives it.
        /// </summary>
        protected void AddMapEntity(MapEntity mapEntity)
        {
            mapEntity.Cull(EntityLayer.CullRect);
            EntityLayer.AddVisual(mapEntity);
        }

        protected void RemoveMapEntity(MapEntity mapEntity)
        {
            EntityLayer.DeleteVisual(mapEntity);
        }

        protected bool HasValidVehiclePosition()
        {
            // True only for a non-null vehicle whose rigid-body state exists and is under five
            // minutes old; a null state makes the lifted comparison false. Example: an age of 4:59
            // gives true, 5:00 gives false.
            return AisTarget.Vehicle != null && AisTarget.Vehicle.RigidBodyState?.Age < MaxVehicleAge;
        }

        /// <summary>
        /// Only ends the Updated subscription; the derived classes extend this to remove their
        /// entities.
        /// </summary>
        public virtual void Dispose()
        {
            AisTarget.Updated -= OnAisTargetChanged;
        }
    }

    /// <summary>
    /// Default look for a target without static config: the target's CAD shapes, coloured from its
    /// static data, plus a name label, both placed from dynamic data.
    /// </summary>
    internal class DefaultAisTargetRenderStrategy : AisTargetRenderStrategy
    {
        /// <summary>
        /// Its shape data is replaced in place through UpdateEntities in Render rather than by
        /// creating a new entity.
        /// </summary>
        private CadLayerEntity cadEntity;
        private readonly MapTextEntity labelEntity;

        public DefaultAisTargetRenderStrategy(MapEntityLayer entityLayer, IAisTarget aisTarget, IAisService aisService) :
            base(entityLayer, aisTarget, aisService)
        {
            //Selectable 
            var selectableObject = new SelectableAisTarget(aisTarget, aisService);

            // The pen colour comes from the static data's brush. Pink is used when the static data
            // is missing or GetBrush yields null.
            cadEntity = new CadLayerEntity(entityLayer.Map, aisTarget.StaticDataSpatialEntities.Entities)
            {
                ISelectable = selectableObject,
                OverridePenFactory = new ConstantPenFactory(aisTarget.StaticData?.GetBrush() ?? Brushes.Pink)
            };

            AddMapEntity(cadEntity);

            labelEntity = new MapTextEntity(entityLayer.Map)
            {
                Text = aisTarget.Name,
                UniqueName = aisTarget,
                ISelectable = selectableObject
            };

            AddMapEntity(labelEntity);

            // Update the appearance of entities from the saved configuration
            ApplyConfig();

            // Set the correct position and heading.
            OnAisTargetChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the service-wide default layer config rather than a per-target one, so every
        /// default-styled target shares the same text and line styling.
        /// </summary>
        private void ApplyConfig()
        {
            var textConfig = AisService.DefaultAisLayerConfig.TextConfig;
            labelEntity.Foreground = new SolidColorBrush(textConfig.Foreground);
            labelEntity.EmSize = textConfig.Size;
            labelEntity.MinimumScale = textConfig.MinimumScale;
            labelEntity.MaximumScale = textConfig.MaximumScale;
            labelEntity.Render();

            var lineConfig = AisService.DefaultAisLayerConfig.LineConfig;
            // A hidden line config is applied as zero opacity, while thickness and scale limits
            // are still updated.
            cadEntity.Opacity = lineConfig.IsVisible ? lineConfig.Opacity : 0;
            cadEntity.Thickness = lineConfig.Thickness;
            cadEntity.MinimumScale = lineConfig.MinimumScale;
            cadEntity.MaximumScale = lineConfig.MaximumScale;
            cadEntity.Render();
        }

        protected override void Render()
        {
            try
            {
                // Reference comparison: the CAD shapes are rebuilt and the pen recoloured only
                // when the target exposes a different entities collection instance.
                if (AisTarget.StaticDataSpatialEntities.Entities != cadEntity.Data)
                {
                    cadEntity.UpdateEntities(AisTarget.StaticDataSpatialEntities.Entities);

                    // Update the cad entity pen factory using new data
                    cadEntity.OverridePenFactory = new ConstantPenFactory(AisTarget.StaticData?.GetBrush() ?? Brushes.Pink);
                }

                // In this branch both entities are taken off the map: the label gets the invalid
                // position, and the CAD entity gets NaN offsets and is culled.
                if (AisTarget.IsStalePosition || HasValidVehiclePosition())
                {
                    labelEntity.Origin = MapEntity.PositionInvalid;
                    cadEntity.Dx = double.NaN;
                    cadEntity.Dy = double.NaN;
                    cadEntity.IsCulled = true;
                }
                else
                {
                    // The geographic position is projected once and reused for the label's map
                    // origin and the CAD offsets.
                    Projected2D xy = AisTarget.DynamicData.WorkingGeographic2D.ToProjected2D();
                    var mapOrigin = Projection.ProjectToMap(xy);

                    labelEntity.Text = AisTarget.Name;
                    labelEntity.Origin = mapOrigin;

                    labelEntity.Render();
                    // The true heading or course is converted to a grid heading at the target's
                    // position, so the rotation Rz lines up with the projected grid.
                    Angle gridHeading = Geodesy.Instance.Working.TrueToGridHeading(AisTarget.DynamicData.HeadingOrCourse, AisTarget.DynamicData.WorkingGeographic2D);
                    // This is the inverse of the projection's point scale factor at the target.
                    // For example, a point scale factor of 1.0004 gives a scale of about 0.9996.
                    double scale = 1.0 / Geodesy.Instance.Working.PointScaleFactor(AisTarget.DynamicData.WorkingGeographic2D);

                    cadEntity.Dx = xy.Easting.Projected2DValue;
                    cadEntity.Dy = xy.Northing.Projected2DValue;
                    cadEntity.Rz = gridHeading.Radians;
                    cadEntity.ScaleFactor = scale;
                    // Culling is redone after moving, since the new offsets can bring the shape
                    // into or out of the cull rectangle.
                    cadEntity.Cull(EntityLayer.CullRect);
                }

                labelEntity.Render();
                cadEntity.Render();
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Ends the Updated subscription first, then removes both entities from the layer.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            RemoveMapEntity(labelEntity);
            RemoveMapEntity(cadEntity);
        }
    }

    /// <summary>
    /// Per-target look driven by AisStaticConfig: a multi-line label, range rings, a trail of
    /// recent positions and configured 2D object graphics.
    /// </summary>
    internal class CustomAisTargetRenderStrategy : AisTargetRenderStrategy
    {
        private readonly MapTextEntity labelEntity;
        /// <summary>
        /// Holds one ellipse per configured ring. A stack is used, so surplus rings are removed
        /// from the most recently added end.
        /// </summary>
        private readonly Stack<MapEllipseEntity> ringEntities;
        private readonly MapSymbolCollectionEntity historyEntity;
        private readonly RenderObjectGraphics2DStrategy _objectGraphics2DStrategy;
        /// <summary>
        /// Shared by reference as historyEntity.Points, so adding or trimming here changes what
        /// that entity draws on its next Render.
        /// </summary>
        private List<Point> positionHistory;
        private readonly AisStaticConfig aisStaticConfig;

        /// <summary>
        /// Implements the rendering of a target with the user's custom settings.
        /// </summary>
        /// <param name="entityLayer"></param>
        /// <param name="aisTarget"></param>
        /// <param name="aisStaticConfig"></param>
        /// <param name="aisService"></param>
        public CustomAisTargetRenderStrategy(MapEntityLayer entityLayer, IAisTarget aisTarget, AisStaticConfig aisStaticConfig, IAisService aisService) :
            base(entityLayer, aisTarget, aisService)
        {
            this.aisStaticConfig = aisStaticConfig;

            var selectableObject = new SelectableAisTarget(aisTarget, aisService);

            //Label
            labelEntity = new MapTextEntity(entityLayer.Map)
            {
                Text = aisTarget.Name,
                UniqueName = aisTarget,
                ISelectable = selectableObject
            };
            AddMapEntity(labelEntity);

            //Rings
            ringEntities = new Stack<MapEllipseEntity>();

            //History
            historyEntity = new MapSymbolCollectionEntity(entityLayer.Map)
            {
                SymbolSize = 5, //pixels
                Stroke = new SolidColorBrush(aisStaticConfig.Config.ObjectGraphics2DConfig.OutlineConfig.Color)

            };
            positionHistory = new List<Point>();
            historyEntity.Points = positionHistory;

            AddMapEntity(historyEntity);

            //Graphics
            _objectGraphics2DStrategy = new RenderObjectGraphics2DStrategy(aisStaticConfig.ObjectGraphics2D, selectableObject, entityLayer);

            DoApplyConfig();

            Render();
        }

        /// <summary>
        /// Pushes the static config's text, outline colour and object graphics settings onto the
        /// entities, then renders so they take effect at the current position.
        /// </summary>
        private void DoApplyConfig()
        {
            var textConfig = aisStaticConfig.Config.TextConfig;
            labelEntity.EmSize = textConfig.Size;
            labelEntity.Foreground = new SolidColorBrush(textConfig.Foreground);
            labelEntity.MinimumScale = textConfig.MinimumScale;
            labelEntity.MaximumScale = textConfig.MaximumScale;
            labelEntity.Render();

            _objectGraphics2DStrategy.ApplyConfig();

            historyEntity.Stroke = new SolidColorBrush(aisStaticConfig.Config.ObjectGraphics2DConfig.OutlineConfig.Color);

            Render();
        }

        /// <summary>
        /// Builds one line per available item: the name if it is not blank, plus the navigation
        /// status and ship type when enabled and data exists. Example: a named target with
        /// ShowVesselState on gives two lines. Each AppendLine adds a line break, including after
        /// the last line.
        /// </summary>
        private string GetLabel()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(AisTarget.Name))
            {
                sb.AppendLine(AisTarget.Name);
            }
            if (aisStaticConfig.Config.ShowVesselState && AisTarget.DynamicData != null)
            {
                sb.AppendLine($"{AisTarget.DynamicData.NavigationStatus}");
            }
            if (aisStaticConfig.Config.ShowVesselType && AisTarget.StaticData != null)
            {
                sb.AppendLine($"{AisTarget.StaticData.ShipType}");
            }
            return sb.ToString();
        }

        protected override void Render()
        {
            try
            {
                // In this branch the label, rings and object graphics all receive invalid
                // positions, and the history trail is left as it is.
                if (AisTarget.IsStalePosition || HasValidVehiclePosition())
                {
                    labelEntity.Origin = MapEntity.PositionInvalid;
                    labelEntity.Render();

                    UpdateRings(MapEntity.PositionInvalid);

                    _objectGraphics2DStrategy.UpdatePosition(Projected2D.Invalid, Angle.Invalid, /*scale*/1, shouldRender: true);
                }
                else
                {
                    Projected2D xy = AisTarget.DynamicData.WorkingGeographic2D.ToProjected2D();
                    var mapOrigin = Projection.ProjectToMap(xy);

                    //labelEntity
                    labelEntity.Text = GetLabel();
                    labelEntity.Origin = mapOrigin;

                    labelEntity.Render();

                    //RenderRings
                    Angle gridHeading = Geodesy.Instance.Working.TrueToGridHeading(AisTarget.DynamicData.HeadingOrCourse, xy);
                    double scale = 1.0 / Geodesy.Instance.Working.PointScaleFactor(AisTarget.DynamicData.WorkingGeographic2D);

                    // Rings are centred on the label's map origin, and their radii use the same
                    // scale as the object graphics.
                    UpdateRings(mapOrigin, scale);

                    _objectGraphics2DStrategy.UpdatePosition(xy, gridHeading, scale, shouldRender: true);

                    // History grows by one point per render and is trimmed from the front.
                    // Example: with HistoryLength 3 and points A, B, C, a render adding D leaves
                    // B, C, D.
                    if (aisStaticConfig.Config.HistoryLength > 0)
                    {
                        //Update the position history
                        positionHistory.Add(xy.ToPoint());

                        while (positionHistory.Count > aisStaticConfig.Config.HistoryLength)
                        {
                            positionHistory.RemoveAt(0);
                        }

                        historyEntity.Render();
                    }
                    else if (positionHistory.Count > 0)
                    {
                        // A length of zero clears any trail left over from an earlier, longer
                        // setting.
                        positionHistory.Clear();
                        historyEntity.Render();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps exactly one ellipse per configured ring and then restyles all of them on every
        /// call. Example: 3 rings with 1 existing ellipse pushes 2 new ones; 1 ring with 3 ellipses
        /// pops and removes 2. The default scaleFactor of 1 applies when the position is invalid.
        /// </summary>
        private void UpdateRings(Point mapOrigin, double scaleFactor = 1)
        {
            var rings = aisStaticConfig.Config.Rings;

            //Add or remove ring entities
            if (ringEntities.Count != rings.Rings.Count)
            {
                while (rings.Rings.Count > ringEntities.Count) //add
                {
                    var ringEntity = new MapEllipseEntity(EntityLayer.Map) { MinimumScale = 1E-6 };
                    ringEntities.Push(ringEntity);
                    AddMapEntity(ringEntity);
                }

                while (ringEntities.Count > rings.Rings.Count) //remove
                {
                    var ringEntity = ringEntities.Pop();
                    RemoveMapEntity(ringEntity);
                }
            }


            int index = 0;
            // A Stack enumerates from the last pushed ellipse downward, so index pairs config
            // rings with ellipses in reverse push order. Since every ellipse is restyled each
            // time, the pairing only needs to be one-to-one.
            foreach (var ringEntity in ringEntities)
            {
                var ringConfig = rings.Rings[index];

                // Radius in projected units times the inverse point scale factor. For example, a
                // radius of 500 with a factor of 0.9996 gives 499.8.
                double pixelDist = ringConfig.Radius.Projected2DValue * scaleFactor;

                ringEntity.Stroke = new SolidColorBrush(ringConfig.Color);
                ringEntity.SemiMajorAxis = pixelDist;
                ringEntity.SemiMinorAxis = pixelDist;
                ringEntity.Centre = mapOrigin;

                ringEntity.UpdateConfig(aisStaticConfig.Config.RingGraphicsConfig);

                ringEntity.Render();
                
                index++;
            }
        }

        /// <summary>
        /// Ends the Updated subscription, then removes the label, object graphics, every ring and
        /// the history trail from the layer.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            RemoveMapEntity(labelEntity);

            _objectGraphics2DStrategy.Cleanup();
            while (ringEntities.Count > 0)
            {
                var ringEntity = ringEntities.Pop();
                RemoveMapEntity(ringEntity);
            }

            RemoveMapEntity(historyEntity);
        }
    }


    /// <summary>
    /// Selection object shared by a strategy's entities. Its context menu offers creating a
    /// graphics config when the target has none, and editing it when it has one.
    /// </summary>
    internal class SelectableAisTarget : Maps.ISelectable
    {
        private readonly IAisTarget aisTarget;
        private readonly IAisService aisService;

        public SelectableAisTarget(IAisTarget aisTarget, IAisService aisService)
        {
            this.aisTarget = aisTarget;
            this.aisService = aisService;
        }

        /// <summary>
        /// A new menu is built on each access, titled with the target's current name. Create and
        /// Edit are enabled by CanCreate and CanEdit.
        /// </summary>
        public Modules.Menu.IMenu ContextMenu => new Modules.Menu.ViewModels.MenuViewModel
        {
            new Modules.Menu.Models.MenuItemBase[]
            {
                new Modules.Menu.Models.MenuItem(aisTarget.Name)
                {
                    Children =
                    {
                        new Modules.Menu.Models.MenuItem("Create Graphics Config", Create, CanCreate),
                        new Modules.Menu.Models.MenuItem("Edit",Edit,CanEdit)
                    }
                }
            }
        };

        /// <summary>
        /// Caliburn.Micro coroutine: it shows a dialog on a config built from the current one,
        /// then, once the dialog result completes, passes that config to UpdateStaticConfig.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Caliburn.Micro.IResult> Edit()
        {
            if (aisTarget.AisStaticConfig is null)
            {
                yield break;
            }

            var config = new AisTargetGraphicConfig(aisTarget.AisStaticConfig.Config);

            var vm = new AisTargetGraphicConfigViewModel(config, aisService.FileService, Framework.DialogButtons.SaveCancel).WithAisTarget(aisTarget);

            yield return Framework.Results.Show.ScreenDialog(vm);

            aisService.UpdateStaticConfig(config);
        }

        private bool CanEdit()
        {
            return !(aisTarget.AisStaticConfig is null);
        }

        /// <summary>
        /// Starts a new config keyed by the target's MMSI, shows it in a dialog, then sends it to
        /// the service.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Caliburn.Micro.IResult> Create()
        {
            var config = new AisTargetGraphicConfig { MMSI = aisTarget.Mmsi };

            var vm = new AisTargetGraphicConfigViewModel(config, aisService.FileService, Framework.DialogButtons.SaveCancel).WithAisTarget(aisTarget);

            yield return Framework.Results.Show.ScreenDialog(vm);

            aisService.UpdateStaticConfig(config);
        }

        private bool CanCreate()
        {
            return aisTarget.AisStaticConfig is null;
        }

        public Common.Coordinates.Projected2D MousePosition { get; set; }
    }
}
