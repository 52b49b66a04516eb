using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.IO.SubseaTelemetry.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.SubseaTelemetry
{
    /// <summary>
    /// One subsea telemetry record: the vehicle's WGS84 position, elevation and heading at the
    /// time it was received. Each valid value is published as its own observation.
    /// </summary>
    public class SubseaTelemetryDataSentence : DataSentence
    {
        public SubseaTelemetryDataSentence(TimeSpan systemTime, Geographic2D wgs84Geographic2D, Length elevation, Angle heading)
            : base(systemTime)
        {
            Wgs84Geographic2D = wgs84Geographic2D;
            Elevation = elevation;
            Heading = heading;
        }

        public Geographic2D Wgs84Geographic2D { get; }

        public Length Elevation { get; }

        public Angle Heading { get; }

        public override DataSentenceViewModel ViewModel => new TelemetryDataSentenceViewModel(this);

        public override List<Observation> ToObservations()
        {
            var list = new List<Observation>();
            if (Wgs84Geographic2D != null && Wgs84Geographic2D.IsValid)
            {
                list.Add(new Geographic2DObservation(ActualSystemTime, Wgs84Geographic2D));
            }

            if (Elevation.IsValid)
            {
                list.Add(new ElevationObservation(ActualSystemTime, Elevation));
            }

            if (Heading.IsValid)
            {
                list.Add(new HeadingObservation(ActualSystemTime, Heading));
            }

            return list;
        }
    }
}
