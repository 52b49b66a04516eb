/*
 * Exposes one AIS target's observations as a tree of child data sources. The constructor creates
 * and registers children for position in the map working CRS and in WGS84, heading, course over
 * ground, speed, rate of turn, navigation status and destination. Publish(AisDynamicData) stamps
 * every dynamic value with one shared system time and pushes each into its child.
 * Publish(AisStaticData) only updates the destination.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Ais.Models
{
    internal class AisTargetDataSource : DataSource
    {
        private readonly IAisTarget aisTarget;

        public AisTargetDataSource(IAisTarget aisTarget)
            : base(aisTarget)
        {
            this.aisTarget = aisTarget;

            //Create data sources that carry Geographic2Ds in the Working and WGS84 Crs
            //These can be subscribed to with the ObservationHandler by OwnShip and other zone and slide aware features.

            Geographic2DDataSource = Geographic2DDataSource.Create(aisTarget.Id, "Geographic2D", () => Geodesy.Instance.Working.SourceGeographic2DCrs);
            // The working-CRS position source was given a delegate that reads
            // Geodesy.Instance.Working, not a CRS value fixed at this point.
            AddChild(Geographic2DDataSource);

            Wgs84Geographic2DDataSource = Geographic2DDataSource.Create(aisTarget.Id, "Geographic2D-WGS84", () => Geodesy.Instance.WGS84);
            AddChild(Wgs84Geographic2DDataSource);

            // Heading and course use the same observation type and differ only by the child name
            // given here.
            HeadingDataSource = AddChild<HeadingObservation>("Heading(T)");
            CogDataSource = AddChild<HeadingObservation>("Cog(T)");
            SpeedDataSource = AddChild<SpeedObservation>("Speed");
            RateOfTurnDataSource = AddChild<AngularVelocityObservation>("Rate of Turn");
            NavigationStatusDataSource = AddChild<StringObservation>("Navigation Status");
            DestinationSource = AddChild<StringObservation>("Destination");
        }

        /// <summary>
        /// The Dataourc for the Geographic2D in the Map working Crs
        /// </summary>
        public Geographic2DDataSource Geographic2DDataSource { get; }

        /// <summary>
        /// The Datasource for the Geogragic 2D in WGS84.
        /// </summary>
        public Geographic2DDataSource Wgs84Geographic2DDataSource { get; }

        public DataSource<HeadingObservation> HeadingDataSource { get; }
        public DataSource<HeadingObservation> CogDataSource { get; }
        public DataSource<SpeedObservation> SpeedDataSource { get; }
        public DataSource<AngularVelocityObservation> RateOfTurnDataSource { get; }
        public DataSource<StringObservation> NavigationStatusDataSource { get; }
        /// <summary>
        /// Unlike the other children this one has a setter; a source assigned through it is not
        /// passed to AddChild by this class.
        /// </summary>
        public DataSource<StringObservation> DestinationSource { get; set; }

        public void Publish(AisDynamicData data)
        {
            // One timestamp is taken for the whole update, so all observations from the same
            // message share the same time.
            var now = TimeController.SystemNow;
            Geographic2DDataSource.Publish(new Geographic2DObservation(now, data.WorkingGeographic2D));
            Wgs84Geographic2DDataSource.Publish(new Geographic2DObservation(now, data.Wgs84));
            this.HeadingDataSource.Publish(new HeadingObservation(now, data.Heading));
            this.CogDataSource.Publish(new HeadingObservation(now, data.Course));
            this.SpeedDataSource.Publish(new SpeedObservation(now, data.Speed));
            // Rate of turn is published as an Earth-frame angular velocity with the first two
            // components zero and the AIS rate of turn in the last.
            this.RateOfTurnDataSource.Publish(new AngularVelocityObservation(now, ReferenceFrame.Earth, 
                Common.Units.AngularVelocity.Zero, Common.Units.AngularVelocity.Zero, data.RateOfTurn));
            this.NavigationStatusDataSource.Publish(new StringObservation(now, data.NavigationStatus.ToString()));
        }

        /// <summary>
        /// A static message only feeds the destination; no other static field is published here.
        /// </summary>
        public void Publish(AisStaticData data)
        {
            var now = TimeController.SystemNow;
            DestinationSource.Publish(new StringObservation(now, data.Destination));
        }
    }
}
