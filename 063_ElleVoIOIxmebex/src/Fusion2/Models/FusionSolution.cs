/*
 * Wraps one Fusion solution record and republishes its position and orientation messages as
 * observations. These go to child data sources: a 2D geographic position with an error ellipse,
 * elevation, heading, and pitch-roll. The Guid Id is derived from the solution's string id. The
 * record is replaced through UpdateSolution, or restored from XML where it is stored as JSON. Each
 * update stamps its sample with a system time, either from the message time or from now minus a
 * latency. The validity checks compare the age of the last sample with five times the period the
 * solution reports.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    class FusionSolution : IUniqueName
    {
        #region Fields

        private readonly Geographic2DPublisher geographic2DPublisher;

        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;

        #endregion

        #region Constructor

        public FusionSolution(Solution solution, IFusion2ProtocolImpl fusion2ProtocolImpl)
        {
            Solution = solution;
            Fusion2ProtocolImpl = fusion2ProtocolImpl;

            // The solution's Id is read here, so a null solution cannot be passed to the
            // constructor.
            Id = IxmebexSerializer.ToGuid(solution.Id);
            DataSource = new DataSource(this);
            geographic2DPublisher = new Geographic2DPublisher(DataSource);
            elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Pitch-Roll", "Pitch-Roll");

            // Before any sample arrives, the age seen by the validity checks is SystemNow plus one
            // day. That fails the checks unless five periods are longer than this age.
            LastPositionSystemTime = TimeSpan.FromDays(-1);
            LastOrientationSystemTime = TimeSpan.FromDays(-1);
        }

        #endregion

        #region Serialization

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            if (Solution != null)
            {
                // The solution is stored as a JSON string inside the XML element.
                element.Add(new XElement("Solution", IxmebexSerializer.JsonSerialize(Solution)));
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // The explicit string cast yields null when the element is missing, which leaves
            // Solution unchanged. This path does not set the data periods, so the validity checks
            // return null until UpdateSolution runs.
            var solution = (string) element.Element("Solution");
            if (solution != null)
            {
                var jsonSolution = JObject.Parse(solution);

                Solution = jsonSolution.ToObject<Solution>();
            }
        }

        #endregion

        public Guid Id { get; }

        /// <summary>
        /// Reads Solution without a null check.
        /// </summary>
        public string FusionId => Solution.Id;

        public IFusion2ProtocolImpl Fusion2ProtocolImpl { get; }
        public string Name => Solution?.Name ?? "--";
        public string Description => Name;

        public event EventHandler Changed;

        private void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public DataSource DataSource { get; }

        public Solution Solution { get; private set; }

        public Position Position { get; private set; }
        public TimeSpan LastPositionSystemTime { get; private set; }

        public Orientation Orientation { get; private set; }
        public TimeSpan LastOrientationSystemTime { get; private set; }

        private TimeSpan? positionDataPeriod;
        private TimeSpan? orientationDataPeriod;

        public void UpdateSolution(Solution solution)
        {
            // A null solution is ignored, which keeps the previous record and periods.
            if (solution == null) return;

            Solution = solution;

            // A solution with no period makes the matching validity check return null, meaning
            // unknown.
            positionDataPeriod = Solution?.PositionPeriodTimeSpan;
            orientationDataPeriod = Solution?.OrientationPeriodTimeSpan;

            NotifyChanged();
        }

        /// <summary>
        /// Asks the system to change the periods, passing null for the last argument. The returned
        /// solution is then applied, and a null response leaves everything unchanged.
        /// </summary>
        public async Task UpdateSolutionConfigAsync(TimeSpan? positionPeriod, TimeSpan? orientationPeriod)
        {
            var solution =
                await Fusion2ProtocolImpl.UpdateSolutionAsync(Solution.Id, positionPeriod, orientationPeriod, null);
            UpdateSolution(solution);
        }

        public void UpdatePosition(Position position, FusionSystemConfig systemConfig)
        {
            Position = position;

            // With UseMessageTime, the message's Unix timestamp is converted to UTC and then to
            // system time. Otherwise arrival time is used, less the configured latency: with a
            // latency of 0.2 s, a sample handled at 10.0 s is stamped 9.8 s.
            var systemTime = systemConfig.UseMessageTime ? TimeController.SystemFromUtc(position.Time.UnixTimestampToDateTime()) : TimeController.SystemNow - systemConfig.MessageLatency;
            LastPositionSystemTime = systemTime;

            // The ellipse axes are in metres and the orientation angle is in degrees. They are
            // converted into standard deviations in longitude and latitude plus their covariance.
            var errorEllipse = new ErrorEllipse(
                Length.FromMetres(position.SemiMajor),
                Length.FromMetres(position.SemiMinor),
                Angle.FromDegrees(position.Theta));

            errorEllipse.ToStdDev(
                out var dLongitude, out var dLatitude, out var covarianceXy);

            geographic2DPublisher.Publish(systemTime, 
                new Geographic2D(position.Latitude,  position.Longitude, position.CRSCode),  
                dLongitude, dLatitude, covarianceXy);

            elevationDataSource.Publish(new ElevationObservation(systemTime, Length.FromMetres(position.Height))); 
        }

        /// <summary>
        /// Uses the same time-stamping rule as UpdatePosition.
        /// </summary>
        public void UpdateOrientation(Orientation orientation, FusionSystemConfig systemConfig)
        {
            Orientation = orientation;

            var systemTime = systemConfig.UseMessageTime ? TimeController.SystemFromUtc(orientation.Time.UnixTimestampToDateTime()) : TimeController.SystemNow - systemConfig.MessageLatency;
            LastOrientationSystemTime = systemTime;

            headingDataSource.Publish(new HeadingObservation(systemTime, Angle.FromDegrees(orientation.Heading)));
            pitchRollDataSource.Publish(new PitchRollObservation(systemTime, Angle.FromDegrees(orientation.Pitch), Angle.FromDegrees(orientation.Roll)));
        }

        public bool? IsPositionValid()
        {
            if (!positionDataPeriod.HasValue) return null;
            // Example: with a 1 s period, the position counts as valid while the last sample is
            // less than 5 s old.
            return (TimeController.SystemNow - LastPositionSystemTime) < TimeSpan.FromTicks(positionDataPeriod.Value.Ticks*5);
        }

        public bool? IsOrientationValid()
        {
            if (!orientationDataPeriod.HasValue) return null;
            return (TimeController.SystemNow - LastOrientationSystemTime) < TimeSpan.FromTicks(orientationDataPeriod.Value.Ticks*5);
        }
    }
}
