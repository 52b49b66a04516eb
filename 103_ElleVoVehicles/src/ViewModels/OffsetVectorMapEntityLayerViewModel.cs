/*
 * Draws an arrow for an offset's course over ground. The arrow starts at the offset's projected
 * position and runs along the course, turned to a grid heading, for a length that settings compute
 * from speed over ground. It is cleared whenever the position or course is invalid.
 */
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Encapsulates the Vector Velocity map layer
    /// </summary>
    internal class OffsetVectorMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        /// <summary>
        /// A two-point line with its direction marker at the far end.
        /// </summary>
        private readonly MapPolylineEntity lineEntity;

        public OffsetLocation Offset { get; }

        /// <summary>
        /// This layer creates its own settings instance rather than receiving one.
        /// </summary>
        private readonly IVehicleServiceSettings _settings = new VehicleServiceSettings();

        public OffsetVectorMapEntityLayerViewModel(MapEntityLayer layer, OffsetLocation offsetLocation) : base(layer)
        {
            Offset = offsetLocation;
            

            // The text sits halfway along the line and the 10-pixel direction marker sits at the
            // end point, which makes the line read as an arrow.
            lineEntity = new MapPolylineEntity(entityLayer.Map)
            {
                TextPositionOnLine = 0.5,
                ShowDirection = true,
                DirectionSizePix = 10,
                DirectionPositionOnLine = 1,
                ShouldReduce = false
            };

            entityLayer.AddVisual(lineEntity);
        }

        /// <summary>
        /// Update the displayed symbols
        /// </summary>
        public override void UpdateLayer()
        {
            // Nothing is recomputed while the layer is hidden.
            if (entityLayer.Visibility != Visibility.Visible)
                return;
            
            // The position validity is checked on the geographic position, but the line starts
            // from the projected position.
            IBodyState state = Offset.RigidBodyState;
            // Update only when offset has a position. 
            if (state.Geographic2D != null && state.Geographic2D.IsValid)
            {
                // Starting point of the line
                Point pos = Projection.ProjectToMap(state.Projected2D);
                
                if (state.COG.IsValid)
                {

                    Projected2D projected2D = state.Projected2D;
                    // COG is a true heading, while MoveBy works on projected coordinates, so the
                    // heading is converted to grid first.
                    Angle localizedCOG = Geodesy.Instance.Working.TrueToGridHeading(state.COG, state.Geographic2D);
                    // The arrow length depends on SOG and is used as metres in the next line.
                    double length = _settings.ArrowSize(state.SOG);
                    Projected2D endPoint = projected2D.MoveBy(localizedCOG, Length.FromMetres(length));

                    // Calculate and set the points
                    lineEntity.Points = new List<Point> { pos, Projection.ProjectToMap(endPoint) };
                }
                else
                {
                    // A valid position with an invalid course shows no arrow.
                    lineEntity.Points = null;
                }
            }
            else
            {
                // Without a valid position, no arrow is shown.
                lineEntity.Points = null;
            }
        }


        /// <summary>
        /// Only the base is disposed, since this layer subscribes to no offset events.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
