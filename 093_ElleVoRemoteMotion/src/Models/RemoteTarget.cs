/*
 * Base model for a remote target. It owns a tree of data sources for heave, body and world
 * velocities and accelerations, plus a group holding a rolling RMS of body Z velocity with its
 * period and sample count. The Guid constructor builds that tree and the RMS with a five-minute
 * default window. The XML constructor chains to it, then restores name, description and window.
 * Subclasses decide how LeverArm is set, extend ToXElement, Load and Unload, and call
 * NotifyConfigChanged after edits.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.RemoteMotion.Models
{
    internal abstract class RemoteTarget : IUniqueName
    {
        private DataSource<HeaveObservation> heaveDataSource;
        private DataSource<LinearVelocityObservation> bodyLinearVelocityDataSource;
        /// <summary>
        /// Groups the three RMS child sources; nothing is published to this node itself.
        /// </summary>
        private DataSource bodyLinearZVelocityRMSParent;
        private DataSource<SpeedObservation> bodyLinearZVelocityRmsDataSource;
        private DataSource<TimeSpanObservation> bodyLinearZVelocityRmsPeriodDataSource;
        private DataSource<IntegerObservation> bodyLinearZVelocityRmsCountDataSource;
        private DataSource<LinearAccelerationObservation> bodyLinearAccelerationDataSource;
        private DataSource<LinearVelocityObservation> worldLinearVelocityDataSource;
        private DataSource<LinearAccelerationObservation> worldLinearAccelerationDataSource;

        private Engineering3D leverArm;
        private RootMeanSquare bodyLinearZVelocityRms;
        private TimeSpan bodyLinearZVelocityRmsSamplePeriod;

        #region Object creation and management

        public RemoteTarget(Guid id)
        {
            Id = id;
            Name = "Target";
            // Must come before the AddChild calls below, which hang every child source off this
            // root.
            DataSource = DataSourceFactory.Create(this);

            heaveDataSource = DataSource.AddChild<HeaveObservation>($"{nameof(HeaveObservation)}", "Heave");
            bodyLinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("BodyLinearVelocityObservation", "Body Linear Velocity");
            bodyLinearZVelocityRMSParent = DataSource.AddChild("BodyLinearZVelocityRms", "Body Linear Z Velocity RMS");
            bodyLinearZVelocityRmsDataSource = bodyLinearZVelocityRMSParent.AddChild<SpeedObservation>("BodyLinearZVelocityRmsSpeedObservation", "RMS");
            bodyLinearZVelocityRmsPeriodDataSource = bodyLinearZVelocityRMSParent.AddChild<TimeSpanObservation>("BodyLinearZVelocityRmsTimeSpanObservation", "Period");
            bodyLinearZVelocityRmsCountDataSource = bodyLinearZVelocityRMSParent.AddChild<IntegerObservation>("BodyLinearZVelocityRmsCountObservation", "Sample Count");
            bodyLinearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>("BodyLinearAccelerationObservation", "Body Linear Acceleration");
            worldLinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("WorldLinearVelocityObservation", "World Linear Velocity");
            worldLinearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>("WorldLinearAccelerationObservation", "World Linear Acceleration");

            leverArm = Engineering3D.Zero;

            // Sets the field rather than the property, because the property setter would call
            // Reset on an RMS object that does not exist yet.
            bodyLinearZVelocityRmsSamplePeriod = TimeSpan.FromMinutes(5);
            bodyLinearZVelocityRms = new RootMeanSquare(bodyLinearZVelocityRmsSamplePeriod);
        }

        /// <summary>
        /// The Id attribute is cast before anything else runs, so a missing or malformed Id throws
        /// here.
        /// </summary>
        internal RemoteTarget(XElement element) : this((Guid)element.Attribute("Id"))
        {
            // Missing elements fall back to "--", so Name and Description are not null after this
            // constructor.
            Name = (string)element.Element("Name") ?? "--";
            Description = (string)element.Element("Description") ?? "--";

            // The property resets the RMS only when the stored period differs from the default set
            // above; the next line resets it in every case.
            BodyLinearZVelocityRmsSamplePeriod = (TimeSpan?)element.Element("BodyLinearZVelocityRmsSamplePeriod") ?? TimeSpan.FromMinutes(5);
            bodyLinearZVelocityRms.Reset(BodyLinearZVelocityRmsSamplePeriod);
        }

        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Id", Id),
                new XAttribute("Type", GetType().Name),
                new XElement("Name", Name),
                new XElement("Description", Description));

            // XElement stores a TimeSpan as an ISO 8601 duration, which the TimeSpan? cast in the
            // XML constructor reads back.
            element.Add(new XElement("BodyLinearZVelocityRmsSamplePeriod", BodyLinearZVelocityRmsSamplePeriod));

            return element;
        }
        #endregion Object creation and management

        #region Event producers
        public event EventHandler ConfigChanged;
        /// <summary>
        /// Handler exceptions are swallowed, so a failing subscriber cannot break the Update that
        /// raised the event, though handlers after it in the invocation list are skipped.
        /// </summary>
        internal void NotifyConfigChanged()
        {
            try
            {
                ConfigChanged?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
                // ignore
            }
        }

        #endregion Event producers

        #region Data members
        public Guid Id { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DataSource DataSource { get; private set; }

        public Engineering3D LeverArm
        {
            get => leverArm;
            protected set => leverArm = value;
        }

        public TimeSpan BodyLinearZVelocityRmsSamplePeriod
        {
            get => bodyLinearZVelocityRmsSamplePeriod;

            set
            {
                // Assigning the same period again leaves the running RMS untouched.
                if (value != bodyLinearZVelocityRmsSamplePeriod)
                {
                    bodyLinearZVelocityRmsSamplePeriod = value;
                    bodyLinearZVelocityRms.Reset(bodyLinearZVelocityRmsSamplePeriod);
                }
            }
        }

        #endregion Data members

        #region Methods
        public virtual void Load()
        {
            //ignore 
        }

        public virtual void Unload()
        {
            //ignore 
        }

        /// <summary>
        /// Each publisher forwards to exactly one child source, chosen by method name and
        /// observation type; a SpeedObservation always goes to the RMS node.
        /// </summary>
        public void Publish(HeaveObservation observation) => heaveDataSource.Publish(observation);

        public void PublishBody(LinearVelocityObservation observation) => bodyLinearVelocityDataSource.Publish(observation);
        public void PublishBody(SpeedObservation observation) => bodyLinearZVelocityRmsDataSource.Publish(observation);
        public void PublishBodyRmsPeriod(TimeSpanObservation observation) => bodyLinearZVelocityRmsPeriodDataSource.Publish(observation);
        public void PublishBodyRmsCount(IntegerObservation observation) => bodyLinearZVelocityRmsCountDataSource.Publish(observation);
        public void PublishBody(LinearAccelerationObservation observation) => bodyLinearAccelerationDataSource.Publish(observation);

        public void PublishWorld(LinearVelocityObservation observation) => worldLinearVelocityDataSource.Publish(observation);
        public void PublishWorld(LinearAccelerationObservation observation) => worldLinearAccelerationDataSource.Publish(observation);

        /// <summary>
        /// Unwraps the speed to metres per second for the RMS, which works on plain numbers, and
        /// wraps the result back into a Speed.
        /// </summary>
        public Speed UpdateBodyLinearZVelocityRms(TimeSpan timeSpan, Speed speed) => Speed.FromMetersPerSecond(bodyLinearZVelocityRms.UpdateRms(timeSpan, speed.MetresPerSecond));

        public TimeSpan BodyLinearZVelocityCurrentSamplePeriod => bodyLinearZVelocityRms.CurrentSamplePeriod;
        public int BodyLinearZVelocityCurrentSampleCount => bodyLinearZVelocityRms.CurrentSampleSize;
        public string RmsToString() => bodyLinearZVelocityRms.ToString();

        #endregion Methods
    }
}
