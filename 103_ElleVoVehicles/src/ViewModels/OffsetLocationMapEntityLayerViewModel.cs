/*
 * Draws one offset location on a map entity layer as a labelled symbol plus a tolerance ellipse,
 * and adds both to the layer once in the constructor. ConfigChanged from the offset refreshes
 * their labels and styles. UpdateLayer moves them to the offset's projected position and picks the
 * ellipse shape from ToleranceOption. Dispose removes the event subscription.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Vehicles.Models;
using ElleVo.Common.Helpers;

namespace ElleVo.Vehicles.ViewModels
{
    internal class OffsetLocationMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        private OffsetLocation offsetLocation;

        private SolidColorBrush vehicleBrush;

        /// <summary>
        /// The symbol carries the offset as its unique name and a selectable wrapper, so map
        /// selection can resolve back to the offset.
        /// </summary>
        private readonly MapLabeledSymbolEntity symbolEntity;
        private readonly MapAnnotatedEllipseEntity ellipseEntity;

        internal const string SerializationName = "Offset";

        public OffsetLocationMapEntityLayerViewModel(MapEntityLayer entityLayer, OffsetLocation offsetLocation, SolidColorBrush vehicleBrush) : base(entityLayer)
        {
            this.vehicleBrush = vehicleBrush;

            // Symbol entity
            symbolEntity = new MapLabeledSymbolEntity(entityLayer.Map, null, this) { UniqueName = offsetLocation, ISelectable = new SelectableOffsetLocation(offsetLocation), Label = offsetLocation.Name };
            // A null symbol config is skipped and the entity keeps its defaults; the same holds
            // for the ellipse config below.
            if (offsetLocation.SymbolConfig != null)
                symbolEntity.UpdateConfig(offsetLocation.SymbolConfig);
            entityLayer.AddVisual(symbolEntity);

            // Ellipse error entity
            ellipseEntity = new MapAnnotatedEllipseEntity(entityLayer.Map, null, this) { Label = offsetLocation.Name };
            if (offsetLocation.ErrorEllipseConfig != null)
                ellipseEntity.UpdateConfig(offsetLocation.ErrorEllipseConfig);
            
            // Set flat ellipse for flat option
            if (offsetLocation.ToleranceOption == ToleranceOption.FixedRadius)
                ellipseEntity.ScaleFactor = 1.0;

            // The ellipse is added after the symbol.
            entityLayer.AddVisual(ellipseEntity);

            this.offsetLocation = offsetLocation;

            // Subscribed once here and removed in Dispose. Without that removal the offset's event
            // would keep this layer referenced.
            offsetLocation.ConfigChanged += OnConfigChanged;

        }

        /// <summary>
        /// Mirrors the constructor's setup for the new name, styles and FixedRadius scale, then
        /// re-renders each entity.
        /// </summary>
        private void OnConfigChanged(object sender, EventArgs e)
        {
            OffsetLocation location = sender as OffsetLocation;
            if (location != null)
            {
                // Symbol entity
                symbolEntity.Label = location.Name;
                symbolEntity.UpdateConfig(location.SymbolConfig);

                // Notify changes
                symbolEntity.Render();

                // Ellipse error entity
                ellipseEntity.UpdateConfig(location.ErrorEllipseConfig);

                // Set flat ellipse for flat option
                if (location.ToleranceOption == ToleranceOption.FixedRadius)
                    ellipseEntity.ScaleFactor = 1.0;

                // Notify changes
                ellipseEntity.Render();
            }
        }

        public override void UpdateLayer()
        {
            // A hidden layer is not repositioned, so the positions stay as they were until the
            // layer is visible and updated again.
            if (entityLayer.Visibility != Visibility.Visible)
                return;

            OffsetLocation location = offsetLocation;
            if (location != null)
            {
                // Update only when offset has a position. 
                if (location.Projected2D != null && location.Projected2D.IsValid)
                {
                    // Update errorEllipse
                    Point pos = Projection.ProjectToMap(location.Projected2D);
                    // The symbol and the ellipse centre share the same map point.
                    symbolEntity.Origin = pos;

                    // Set ErrorEllipse based on toleranceOption
                    if (location.ToleranceOption == ToleranceOption.ErrorEllipse)
                    {
                        // Uses the ellipse from the offset's rigid body state, which is in grid
                        // coordinates.
                        ErrorEllipse errorEllipseInGrid = location.RigidBodyState.ErrorEllipse;  // in grid coord
                        ellipseEntity.SetErrorEllipse(errorEllipseInGrid);
                    }
                    // circle with a fixed radius
                    else if (location.ToleranceOption == ToleranceOption.FixedRadius)
                    {
                        // Both semi-axes equal the fixed radius and the angle is empty, so the
                        // ellipse is a circle of that radius.
                        ErrorEllipse errorRadiusCircle = new ErrorEllipse(location.FixedRadius, location.FixedRadius, Angle.Empty);
                        ellipseEntity.SetErrorEllipse(errorRadiusCircle);
                    }
                    else
                    {
                        ErrorEllipse errorAngularSector = new ErrorEllipse(Length.Empty, Length.Empty, Angle.Empty);
                    }

                    // Set after the shape so both change in the same update.
                    ellipseEntity.Centre = pos;
                }
                else
                {
                    // With no valid projected position, both entities move to the invalid-position
                    // marker.
                    symbolEntity.Origin = MapEntity.PositionInvalid;
                    ellipseEntity.Centre = MapEntity.PositionInvalid;
                }
                
            }
        }

        public override XName XName => SerializationName;

        public override void Dispose()
        {
            base.Dispose();

            offsetLocation.ConfigChanged -= OnConfigChanged;
        }
    }
}
