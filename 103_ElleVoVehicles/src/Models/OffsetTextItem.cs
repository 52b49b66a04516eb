/*
 * Builds a big-text display item for an OffsetLocation from four child texts: attributes,
 * coordinate, position errors and elevation, added in that order. UpdateData copies the location's
 * current body state into the last three. Nothing here subscribes to the location's events, so the
 * display refreshes only when a caller invokes UpdateData.
 */
using System;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Vehicles.Models
{
    internal class OffsetTextItem : TextItem
    {
        #region Data Members

        private readonly OffsetLocation offsetLocation;
        private readonly AttributesText attributesText;
        private readonly Coordinate2DText coordinateText;
        private readonly ElevationText elevationText;
        private readonly Position2DErrorText position2DErrorText;

        #endregion

        #region Construction / Destruction

        /// <summary>
        /// Rejects a null location. Child names are namespaced under an Id, and the coordinate text
        /// formats positions on the WGS84 ellipsoid from Geodesy.
        /// </summary>
        public OffsetTextItem(OffsetLocation item)
            : base(item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            this.offsetLocation = item;

            this.attributesText = new AttributesText(UniqueName.CreateForNamespace(this.Id, "Attributes"), item);

            this.coordinateText = new Coordinate2DText(UniqueName.CreateForNamespace(this.Id, "Coordinate"),
                () => Geodesy.Instance.WGS84);

            this.position2DErrorText = new Position2DErrorText(UniqueName.CreateForNamespace(item.Id, "Position Errors"));

            this.elevationText = new ElevationText(UniqueName.CreateForNamespace(this.Id, "Elevation"), true);

            this.AddItem(this.attributesText);

            this.AddItem(this.coordinateText);

            this.AddItem(this.position2DErrorText);

            this.AddItem(this.elevationText);

            this.IsTemplateable = true;
        }

        #endregion

        #region Properties

        public override string DisplayName
        {
            get { return "Vehicle Offset"; }
        }

        public OffsetLocation Offset
        {
            get { return this.offsetLocation; }
        }

        #endregion

        #region Methods

        public void UpdateData()
        {
            // Reads the concrete BodyStateObs, which each accepted UpdateBodyState replaces, so
            // the values shown are the latest state. The error text receives sigma Y before sigma
            // X, plus the XY covariance, and the elevation text receives the Z sigma.
            var props = this.offsetLocation.BodyStateObs;

            if (props != null)
            {
                this.coordinateText.UpdateData(props.Geographic2DSystemTime, props.Geographic2D, props.Projected2D);
                this.position2DErrorText.UpdateData(props.Geographic2DSystemTime, props.Position3DSigma.Y, props.Position3DSigma.X, props.CovarianceXY);
                this.elevationText.UpdateData(props.ElevationSystemTime, props.Elevation, props.Position3DSigma.Z);
            }
        }

        #endregion
    }
}
