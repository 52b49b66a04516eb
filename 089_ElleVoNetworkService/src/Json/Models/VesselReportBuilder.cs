/*
 * Turns the body observations of one configured data source into a VesselReport, or null when no
 * fresh position is available. It owns its observer and disposes it along with itself.
 * JsonPublisher creates one builder per configured source and disposes them when it reconfigures
 * or unloads.
 */
namespace ElleVo.NetworkService.Json.Models
{
    using System;

    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Time;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics.Extensions;
    using ElleVo.NavViewCore.Observations;

    internal class VesselReportBuilder : IDisposable
    {
        private readonly BodySnapshotObserverEx bodyObserver;

        public VesselReportBuilder(VesselReportConfig config)
        {
            this.Config = config;

            this.bodyObserver = new BodySnapshotObserverEx
            {
                DataSourceId = config.DataSourceId,
            };
        }

        public VesselReportConfig Config { get; }

        public VesselReport GetLatest(TimeSpan maxAge)
        {
            // DateTime.MinValue is the fallback passed in, so getting it back is treated as no
            // position time within maxAge and ends the report.
            var timestamp = this.bodyObserver.Geographic2DUtc(maxAge, DateTime.MinValue);
            if (timestamp == DateTime.MinValue)
            {
                return null;
            }

            var geographic2d = this.bodyObserver.GetGeographic2D(maxAge, Geographic2D.Invalid);
            if (!geographic2d.IsValid)
            {
                return null;
            }

            var projected2d = geographic2d.ToProjected2D();
            // Unlike the position, missing elevation or attitude does not drop the report; each
            // falls back to the default value passed in.
            var elevation = this.bodyObserver.GetElevation(maxAge, Length.Empty);
            var heading = this.bodyObserver.GetHeading(maxAge, Angle.Invalid);
            var pitch = this.bodyObserver.GetPitch(maxAge, Angle.Empty);
            var roll = this.bodyObserver.GetRoll(maxAge, Angle.Empty);

            return new VesselReport
            {
                Id = this.Config.Id,
                Timestamp = timestamp.DateTimeToUnixTimestamp(),
                Easting = projected2d.Easting.Projected2DValue,
                Northing = projected2d.Northing.Projected2DValue,
                Elevation = elevation.ElevationValue,
                Heading = heading.DecimalDegrees,
                Pitch = pitch.DecimalDegrees,
                Roll = roll.DecimalDegrees,
            };
        }

        public void Dispose()
        {
            this.bodyObserver?.Dispose();
        }
    }
}
