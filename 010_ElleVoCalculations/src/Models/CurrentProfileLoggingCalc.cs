/*
 * Turns each corrected horizontal velocity into a current sample holding depth, speed, bearing and
 * speed uncertainty. It owns three observation providers (elevation, heading and velocity), which
 * are saved and restored under fixed XML element names. Load attaches the providers' data sources
 * as children of this calculation's source, and OnLoaded subscribes to velocity updates. On each
 * update, elevation and heading are looked up at the velocity's system time and republished with
 * the velocity, then NewCurrentSample is raised.
 */
using System;
using System.Xml.Linq;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public class CurrentProfileLoggingCalc : Calculation, IBodyStateObservationProvider, ICurrentSampleProvider
    {
        private const string DefaultName = "CurrentProfileLogging";

        private ObservationProvider<ElevationObservation> elevationDataProvider;
        private ObservationProvider<HeadingObservation> headingDataProvider;
        private ObservationProvider<VelocityHorizontalObservation> velocityHorizontalDataProvider;

        public CurrentProfileLoggingCalc(Guid id) : base(id)
        {
            Name = DefaultName;
            dataSource = DataSourceFactory.CreateForObservations(this, ObservationType.CurrentProfileLogging);
            // A fresh edit view model is created for each configuration session and disposed when
            // that context is deactivated.
            dataSource.CreateConfigurationContext = () => new EditCurrentProfileLoggingCalcViewModel(this);
            dataSource.DeactivateConfigurationContext = (o) => (o as IDisposable).Dispose();

            elevationDataProvider = new ObservationProvider<ElevationObservation>(this) { Name = "Elevation" };
            headingDataProvider = new ObservationProvider<HeadingObservation>(this) { Name = "Heading" };
            velocityHorizontalDataProvider = new ObservationProvider<VelocityHorizontalObservation>(this) { Name = "VelocityHorizontal" };
        }

        /// <summary>
        /// Id is required, because the explicit Guid conversion throws if the attribute is missing;
        /// Name falls back to DefaultName.
        /// </summary>
        public CurrentProfileLoggingCalc(XElement xElement) : this((Guid)xElement.Attribute("Id"))
        {
            Name = xElement.GetElementValue("Name", DefaultName);

            velocityHorizontalDataProvider.FromXElement(xElement.Element("VelocityHorizontal"));
            elevationDataProvider.FromXElement(xElement.Element("Elevation"));
            headingDataProvider.FromXElement(xElement.Element("Heading"));
        }

        /// <summary>
        /// The element names written here must match those read by the XElement constructor; Type
        /// holds DefaultName.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Version", 1.0),
                new XAttribute("Type", DefaultName),
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                VelocityHorizontalDataProvider.ToXElement("VelocityHorizontal"),
                ElevationDataProvider.ToXElement("Elevation"),
                HeadingDataProvider.ToXElement("Heading")
                );
        }

        public ObservationProvider<ElevationObservation> ElevationDataProvider => elevationDataProvider;

        public ObservationProvider<HeadingObservation> HeadingDataProvider => headingDataProvider;

        public ObservationProvider<VelocityHorizontalObservation> VelocityHorizontalDataProvider => velocityHorizontalDataProvider;

        /// <summary>
        /// This calculation supplies no position or pitch-roll data, so both of these return null.
        /// </summary>
        public ObservationProvider<Geographic2DObservation> Geographic2DDataProvider => null;

        public ObservationProvider<PitchRollObservation> PitchRollDataProvider => null;

        public event EventHandler<CurrentSample> NewCurrentSample;
        public void NotifyNewCurrentSample(CurrentSample sample)
        {
            NewCurrentSample?.Invoke(this, new Common.Events.EventArgs<CurrentSample>(sample));
        }

        public override void Load()
        {
            velocityHorizontalDataProvider.Load();
            elevationDataProvider.Load();
            headingDataProvider.Load();

            // Children are attached only after all three providers have run Load.
            dataSource.AddChild(velocityHorizontalDataProvider.DataSource);
            dataSource.AddChild(elevationDataProvider.DataSource);
            dataSource.AddChild(headingDataProvider.DataSource);
        }

        public override void OnLoaded()
        {
            velocityHorizontalDataProvider.OnLoaded();
            elevationDataProvider.OnLoaded();
            headingDataProvider.OnLoaded();

            // Subscribed only after all three providers have run OnLoaded; Unload removes the
            // handler before any provider unloads.
            velocityHorizontalDataProvider.Updated += OnVelocityUpdated;
        }

        public override void Unload()
        {
            velocityHorizontalDataProvider.Updated -= OnVelocityUpdated;

            velocityHorizontalDataProvider.Unload();
            elevationDataProvider.Unload();
            headingDataProvider.Unload();
        }

        public override void OnUnloaded()
        {
            velocityHorizontalDataProvider.OnUnloaded();
            elevationDataProvider.OnUnloaded();
            headingDataProvider.OnUnloaded();
        }

        private void OnVelocityUpdated(object sender, Common.Events.EventArgs<CorrectedObservation<VelocityHorizontalObservation>> e)
        {
            var velocity = e.Value.Corrected;

            // Depth stays at zero metres when no elevation observation exists for the velocity's
            // time.
            var depth = Common.Units.Length.FromMetres(0);
            var elevation = elevationDataProvider.GetObservation(e.Value.SystemTime);
            if (elevation != null)
            {
                dataSource.PublishObservation(elevation);
                depth = elevation.Depth;
            }

            var heading = headingDataProvider.GetObservation(e.Value.SystemTime);
            if (heading != null)
            {
                dataSource.PublishObservation(heading);
            }

            dataSource.PublishObservation(velocity);

            // Horizontal magnitude: VelocityX 3 m/s and VelocityY 4 m/s give sqrt(9 + 16) = 5 m/s.
            var speed = Common.Units.Speed.FromMetersPerSecond(Math.Sqrt(Math.Pow(velocity.VelocityX.MetresPerSecond, 2) +
                    Math.Pow(velocity.VelocityY.MetresPerSecond, 2)));

            // The axis sigmas are combined the same way, so sigmas of 0.3 and 0.4 m/s give 0.5
            // m/s.
            var sigmaSpeed = Common.Units.Speed.FromMetersPerSecond(Math.Sqrt(Math.Pow(velocity.SigmaVelocityX.MetresPerSecond, 2) +
                    Math.Pow(velocity.SigmaVelocityY.MetresPerSecond, 2)));

            var bearing = Common.Units.Angle.Bearing(velocity.VelocityX, velocity.VelocityY);

            // A velocity outside the Earth frame is turned into an Earth bearing by adding
            // heading, so a bearing of 30 with heading 100 gives 130. With no heading, the
            // frame-relative bearing is used unchanged.
            if (velocity.ReferenceFrame != ReferenceFrame.Earth)
                if (heading != null)
                    bearing += heading.Heading;

            var newSample = new CurrentSample(depth, speed, bearing, sigmaSpeed);

            NotifyNewCurrentSample(newSample);
        }
    }
}
