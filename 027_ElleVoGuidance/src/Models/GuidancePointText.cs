/*
 * Turns a guidance point into text: name, 2D coordinate, elevation and, when the point is an
 * IGuidanceBody, velocity, bearing, attitude and vertical velocity. UpdateData invalidates every
 * child on null input. For a point that is not a body, only the first three are updated and the
 * motion children keep whatever they last held.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using System;

namespace ElleVo.Guidance.Models
{
    public class GuidancePointText : TextItem
    {
        private readonly TextItem<string> nameText;
        private readonly Coordinate2DText coordinateText;
        private readonly ElevationText elevationText;
        private readonly VelocityText velocityText;
        private readonly BearingText bearingText;
        private readonly AttitudeText attitudeText;
        private readonly VertVelocityText vertVelocityText;

        public GuidancePointText(IUniqueName item) : base(item)
        {
            nameText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "Name"), o => o);
            // The coordinate text gets its ellipsoid through a delegate that returns the WGS84
            // instance of Geodesy.
            coordinateText = new Coordinate2DText(UniqueName.CreateForNamespace(Id, "Coordinate"), () => Geodesy.Instance.WGS84);
            elevationText = new ElevationText(UniqueName.CreateForNamespace(Id, "Elevation"), true);
            velocityText = new VelocityText(UniqueName.CreateForNamespace(Id, "Velocity"));
            bearingText = new BearingText(UniqueName.CreateForNamespace(Id, "Bearing"));
            attitudeText = new AttitudeText(UniqueName.CreateForNamespace(Id, "Attitude"));
            vertVelocityText = new VertVelocityText(UniqueName.CreateForNamespace(Id, "Vertical Velocity"));

            AddItem(bearingText);
            AddItem(attitudeText);
            AddItem(vertVelocityText);
            AddItem(nameText);
            AddItem(coordinateText);
            AddItem(elevationText);
            AddItem(velocityText);
        }

        public virtual void UpdateData(TimeSpan systemTime, IGuidancePoint data)
        {
            if (data == null) 
            {
                InvalidateSelfAndChildren();
                return;
            }

            nameText.UpdateData(systemTime, data.Name);
            coordinateText.UpdateData(systemTime, data.Geographic2D, data.Geographic2D.Projected2D);
            elevationText.UpdateData(systemTime, data.Elevation);

            if (data is IGuidanceBody)
            {
                // Meridian convergence at the point, in degrees, is handed to the velocity text as
                // an Angle together with the east, north and up components.
                double md = Geodesy.Instance.Working.MeridianConvergence(data.Geographic2D);
                var body = (IGuidanceBody)data;
                velocityText.UpdateData(systemTime, body.VelocityEast, body.VelocityNorth, Common.Units.Angle.FromDegrees(md), body.VelocityUp);

                // The same convergence is computed again and subtracted from the heading. For
                // example, a heading of 90 degrees and a convergence of 2 degrees give the bearing
                // text 88 degrees, plus the convergence itself.
                var grid = Common.Units.Angle.FromDegrees(Geodesy.Instance.Working.MeridianConvergence(body.Geographic2D));
                bearingText.UpdateData(systemTime, (body.Heading - grid), grid, null);

                attitudeText.UpdateData(systemTime, body.Pitch, body.Roll, null, null);
                vertVelocityText.UpdateData(systemTime, body.VelocityUp);
            }
        }
        
    }
}
