/*
 * Keeps one MapEntityLayer in step with an ObjectGraphics2D. It shows either a CAD vector entity
 * or an image entity, depending on the config, and at most one of each exists at a time. The
 * constructor applies the config and then subscribes to ConfigChanged, so each later change
 * re-runs ApplyConfig. UpdatePosition moves whichever entities exist. Cleanup unsubscribes and
 * removes both entities from the layer.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Cad;
using ElleVo.NavViewCore.Visualizations;

namespace ElleVo.Maps
{
    public class RenderObjectGraphics2DStrategy
    {
        /// <summary>
        /// Null while no vector entity is on the layer. RemoveCadEntity sets it back to null.
        /// </summary>
        private CadLayerEntity cadEntity;
        /// <summary>
        /// Null while no image entity is on the layer. RemoveImageEntity sets it back to null.
        /// </summary>
        private MapImageEntity imageEntity;
        private readonly ObjectGraphics2D objectGraphics2D;
        private readonly ISelectable selectable;
        private readonly MapEntityLayer entityLayer;

        public RenderObjectGraphics2DStrategy(
            ObjectGraphics2D objectGraphics2D,
            ISelectable selectable,
            MapEntityLayer entityLayer)
        {
            this.objectGraphics2D = objectGraphics2D;
            this.selectable = selectable;
            this.entityLayer = entityLayer;

            this.ApplyConfig();

            this.objectGraphics2D.ConfigChanged += this.OnObjectGraphics2DChanged;
        }

        private void OnObjectGraphics2DChanged(object sender, System.EventArgs e)
        {
            this.ApplyConfig();
        }

        protected void AddMapEntity(MapEntity mapEntity)
        {
            // The entity is culled against the layer's current cull rectangle before it is added.
            mapEntity.Cull(this.entityLayer.CullRect);
            this.entityLayer.AddVisual(mapEntity);
        }

        protected void RemoveMapEntity(MapEntity mapEntity) =>
            this.entityLayer.DeleteVisual(mapEntity);

        private void RemoveCadEntity()
        {
            if (this.cadEntity == null)
            {
                return;
            }

            this.RemoveMapEntity(this.cadEntity);
            this.cadEntity = null;
        }

        private void RemoveImageEntity()
        {
            if (this.imageEntity == null)
            {
                return;
            }

            this.RemoveMapEntity(this.imageEntity);
            this.imageEntity = null;
        }

        public void SetDefaultEntities(IReadOnlyList<AutoCadEntity> defaultEntities)
        {
            this.objectGraphics2D.UpdateDefaultEntities(defaultEntities);
        }

        public void ApplyConfig()
        {
            // Vector takes priority: if the config has both vector and raster data, only the
            // vector entity is kept.
            if (this.objectGraphics2D.Config.HasVector)
            {
                this.RemoveImageEntity();
                this.ApplyVectorConfig();
            }
            else if (this.objectGraphics2D.Config.HasRaster)
            {
                this.RemoveCadEntity();
                this.ApplyImageConfig();
            }
            else
            {
                // With neither kind of data, both entities are removed.
                this.RemoveImageEntity();
                this.RemoveCadEntity();
            }
        }

        private void ApplyVectorConfig()
        {
            if (this.cadEntity == null)
            {
                // The pen factory is set here and rebuilt again below, so the first render already
                // uses the outline colour, thickness and dash style.
                this.cadEntity = new CadLayerEntity(this.entityLayer.Map, this.objectGraphics2D.SpatialEntities.Entities)
                {
                    ISelectable = this.selectable,
                    OverridePenFactory = new ConstantPenFactory(
                        new SolidColorBrush(this.objectGraphics2D.Config.OutlineConfig.Color),
                        this.objectGraphics2D.Config.OutlineConfig.Thickness,
                        new DashStyle(this.objectGraphics2D.Config.OutlineConfig.DashArray, 0)),
                };

                this.AddMapEntity(this.cadEntity);
            }
            else
            {
                // This compares references. The entity list is replaced only when ObjectGraphics2D
                // returns a different collection object.
                if (this.objectGraphics2D.SpatialEntities.Entities != this.cadEntity.Data)
                {
                    // these can change
                    this.cadEntity.UpdateEntities(this.objectGraphics2D.SpatialEntities.Entities);
                }
            }

            var outlineConfig = this.objectGraphics2D.Config.OutlineConfig;
            // A hidden outline is given opacity 0 instead of being removed, so the entity stays on
            // the layer.
            this.cadEntity.Opacity = outlineConfig.IsVisible ? outlineConfig.Opacity : 0;
            this.cadEntity.Foreground = new SolidColorBrush(outlineConfig.Color);
            this.cadEntity.MinimumScale = outlineConfig.MinimumScale;
            this.cadEntity.MaximumScale = outlineConfig.MaximumScale;
            // Rebuilt on every apply, so changes to outline colour, thickness or dash array take
            // effect.
            this.cadEntity.OverridePenFactory = new ConstantPenFactory(
                new SolidColorBrush(this.objectGraphics2D.Config.OutlineConfig.Color),
                this.objectGraphics2D.Config.OutlineConfig.Thickness,
                new DashStyle(this.objectGraphics2D.Config.OutlineConfig.DashArray, 0));
            this.cadEntity.Render();
        }

        private void ApplyImageConfig()
        {
            var rasterObject = this.objectGraphics2D.Config.RasterObject;

            // When there is no raster object or no image source, this returns early and leaves any
            // existing image entity as it is.
            if (rasterObject == null)
            {
                return;
            }

            var image = this.objectGraphics2D.GetImageSource();

            if (image == null)
            {
                return;
            }

            var isNewImageEntity = this.imageEntity == null;

            if (this.imageEntity == null)
            {
                this.imageEntity = new MapImageEntity(this.entityLayer.Map, this)
                {
                    AbsoluteBounds = false,
                    Bounds = new Rect(0, 0, 100, 100),
                    ISelectable = this.selectable,
                };

                this.AddMapEntity(this.imageEntity);
            }

            this.imageEntity.Image = image;
            this.imageEntity.OffsetX = rasterObject.PixelOffsetX;
            this.imageEntity.OffsetY = rasterObject.PixelOffsetY;
            this.imageEntity.ImageScale = rasterObject.Scale;
            this.imageEntity.MinimumScale = this.objectGraphics2D.Config.OutlineConfig.MinimumScale;
            this.imageEntity.MaximumScale = this.objectGraphics2D.Config.OutlineConfig.MaximumScale;
            // Origin is reset only when the entity is first created. Later config changes keep the
            // origin that UpdatePosition set.
            if (isNewImageEntity)
            {
                this.imageEntity.Origin = MapEntity.PositionInvalid;
            }

            this.imageEntity.Render();
        }

        /// <summary>
        /// Passing shouldRender false updates the position without redrawing, so the caller decides
        /// when rendering happens.
        /// </summary>
        public void UpdatePosition(
            Common.Coordinates.Projected2D origin,
            Common.Units.Angle rotation,
            double scaleFactor = 1,
            bool shouldRender = true)
        {
            if (this.cadEntity != null)
            {
                if (this.objectGraphics2D.SpatialEntities.Entities != this.cadEntity.Data)
                {
                    // these can change
                    this.cadEntity.UpdateEntities(this.objectGraphics2D.SpatialEntities.Entities);
                }

                // Easting becomes Dx and northing becomes Dy. The rotation is given in radians.
                this.cadEntity.Dx = origin.Easting.Projected2DValue;
                this.cadEntity.Dy = origin.Northing.Projected2DValue;
                this.cadEntity.Rz = rotation.Radians;
                this.cadEntity.ScaleFactor = scaleFactor;
                // The entity is culled again after the move, because its position relative to the
                // cull rectangle may have changed.
                this.cadEntity.Cull(this.entityLayer.CullRect);

                if (shouldRender)
                {
                    this.cadEntity.Render();
                }
            }

            if (this.imageEntity != null)
            {
                // The image is placed by projecting the projected origin into map coordinates.
                // Rotation and scale factor apply only to the CAD entity.
                this.imageEntity.Origin = Projection.ProjectToMap(origin);

                if (shouldRender)
                {
                    this.imageEntity.Render();
                }
            }
        }

        public void Cleanup()
        {
            // Unsubscribing first stops a later ConfigChanged event from adding entities back
            // after they are removed.
            this.objectGraphics2D.ConfigChanged -= this.OnObjectGraphics2DChanged;
            this.RemoveCadEntity();
            this.RemoveImageEntity();
        }
    }
}
