using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.TrdiPd0.Models
{
    /// <summary>
    /// Implementation of the <see cref="TRdiPd0DecodeStrategy"/> class for a TeledyneRdi ADCP
    /// output of a PD-0 file.
    /// </summary>
    public class Pd0DecodeStrategy : TRdiPd0DecodeStrategy
    {
        /// <summary>
        /// Created once in the constructor and never replaced. It receives one profile observation
        /// for each ensemble whose profile section is not null.
        /// </summary>
        private readonly DataSource<AdcpProfileSectionObservation> velocityProfileDataSource;
        private VelocityDecodeStrategy velocityDeodeStrategy;
        private BottomTrackDecodeStrategy bottomTrackDeodeStrategy;
        private Pd0VarLeaderDecodeStrategy pd0VarLeaderDecodeStrategy;
        private Pd0FixLeaderDecodeStrategy pd0FixLeaderDecodeStrategy;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="parent">The parent or null if no parent.</param>
        public Pd0DecodeStrategy(IUniqueName parent)
            : base(parent, "PD0", typeof(TrdiPd0DataSentence))
        {
            // Registered as a child of this strategy's DataSource under the name
            // "VelocityProfile".
            velocityProfileDataSource = DataSource.AddChild <AdcpProfileSectionObservation>
                ("VelocityProfile", "Velocity Profile", null);
            // Assigned through the properties rather than the fields, so each child strategy's
            // DataSource is attached under this strategy's DataSource.
            VelocityDeodeStrategy = new VelocityDecodeStrategy(this);
            BottomTrackDeodeStrategy = new BottomTrackDecodeStrategy(this);
            Pd0VarLeaderDecodeStrategy = new Pd0VarLeaderDecodeStrategy(this);
            Pd0FixLeaderDecodeStrategy = new Pd0FixLeaderDecodeStrategy(this);
        }

        /// <summary>
        /// Returns the element of this object for serialization.
        /// </summary>
        /// <param name="name">The name to call this element.</param>
        /// <returns>The element.</returns>
        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        /// <summary>
        /// Sets the state of the instance given an xml element.
        /// </summary>
        /// <param name="xElement">The element containing the state.</param>
        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Gets or sets the PD0 velocity strategy.
        /// </summary>
        public VelocityDecodeStrategy VelocityDeodeStrategy
        {
            get { return velocityDeodeStrategy; }
            set
            {
                // Assigning the same instance does nothing. Otherwise the old strategy is detached
                // and disposed before the new one is attached, so a replaced strategy never stays
                // a child of this data source.
                if (velocityDeodeStrategy != value)
                {
                    if (velocityDeodeStrategy != null)
                    {
                        DataSource.RemoveChild(velocityDeodeStrategy.DataSource);
                        velocityDeodeStrategy.Dispose();
                    }

                    // Null is accepted and leaves no velocity child attached.
                    velocityDeodeStrategy = value;

                    if (velocityDeodeStrategy != null)
                        DataSource.AddChild(velocityDeodeStrategy.DataSource);
                }
            }
        }

        /// <summary>
        /// Gets or sets the PD0 bottom track strategy.
        /// </summary>
        public BottomTrackDecodeStrategy BottomTrackDeodeStrategy
        {
            get { return bottomTrackDeodeStrategy; }
            set
            {
                // Follows the same replace, dispose and attach rule as VelocityDeodeStrategy.
                if (bottomTrackDeodeStrategy != value)
                {
                    if (bottomTrackDeodeStrategy != null)
                    {
                        DataSource.RemoveChild(bottomTrackDeodeStrategy.DataSource);
                        bottomTrackDeodeStrategy.Dispose();
                    }

                    bottomTrackDeodeStrategy = value;

                    if (bottomTrackDeodeStrategy != null)
                        DataSource.AddChild(bottomTrackDeodeStrategy.DataSource);
                }
            }
        }

        /// <summary>
        /// Gets or sets the PD0 variable leader strategy.
        /// </summary>
        public Pd0VarLeaderDecodeStrategy Pd0VarLeaderDecodeStrategy
        {
            get { return pd0VarLeaderDecodeStrategy; }
            set
            {
                // Follows the same replace, dispose and attach rule as VelocityDeodeStrategy.
                if (pd0VarLeaderDecodeStrategy != value)
                {
                    if (pd0VarLeaderDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(pd0VarLeaderDecodeStrategy.DataSource);
                        pd0VarLeaderDecodeStrategy.Dispose();
                    }

                    pd0VarLeaderDecodeStrategy = value;

                    if (pd0VarLeaderDecodeStrategy != null)
                        DataSource.AddChild(pd0VarLeaderDecodeStrategy.DataSource);
                }
            }
        }

        /// <summary>
        /// Gets or sets the PD0 fixed leader strategy.
        /// </summary>
        public Pd0FixLeaderDecodeStrategy Pd0FixLeaderDecodeStrategy
        {
            get { return pd0FixLeaderDecodeStrategy; }
            set
            {
                // Follows the same replace, dispose and attach rule as VelocityDeodeStrategy.
                if (pd0FixLeaderDecodeStrategy != value)
                {
                    if (pd0FixLeaderDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(pd0FixLeaderDecodeStrategy.DataSource);
                        pd0FixLeaderDecodeStrategy.Dispose();
                    }

                    pd0FixLeaderDecodeStrategy = value;

                    if (pd0FixLeaderDecodeStrategy != null)
                        DataSource.AddChild(pd0FixLeaderDecodeStrategy.DataSource);
                }
            }
        }

        /// <summary>
        /// Method to decode received data.
        /// </summary>
        /// <param name="systemTime">The system time of the reception.</param>
        /// <param name="data">The encoded data.</param>
        /// <returns>True if decoded successfully.</returns>
        public override bool Decode(System.TimeSpan systemTime, byte[] data)
        {
            // All byte decoding happens in the TrdiPd0DataSentence constructor. A short or
            // malformed buffer leaves the sub-sentences null rather than failing. Latency and the
            // raw bytes are copied onto the sentence.
            var dataSentence = new TrdiPd0DataSentence(systemTime, data)
            {
                Latency = Latency,
                Data = data
            };

            // Create and publish a observation containing the velocity data.
            var velocityProfileSection = dataSentence.AdcpProfileSection;

            // Reading AdcpProfileSection builds the profile lazily on first access. It is null
            // when the velocity or variable leader block is absent. This observation is published
            // before any sentence notifications, and the whole sentence is notified before its
            // sub-sentences.
            if (velocityProfileSection != null)
            {
                velocityProfileDataSource.Publish(new AdcpProfileSectionObservation(
                    dataSentence.SystemTime, velocityProfileSection));
            }

            // If there are any subscribers, publish the data sentence.
            NotifyNewDataSentence(dataSentence);

            // Publish the velocity sub sentence.
            if (dataSentence.VelocityDataSentence != null)
                velocityDeodeStrategy.NewVelocityDataSentence(dataSentence.VelocityDataSentence);

            // Publish the bottom track sub sentence.
            if (dataSentence.BottomTrackDataSentence != null)
                bottomTrackDeodeStrategy.NewBottomTrackDataSentence(dataSentence.BottomTrackDataSentence);

            // Publish the Fixed leader sub sentence.
            if (dataSentence.FixLeaderSentence != null)
                pd0FixLeaderDecodeStrategy.NewFixedLeaderDataSentence(dataSentence.FixLeaderSentence);

            // Publish the Variable leader sub sentence.
            if (dataSentence.VarLeaderSentence != null)
                pd0VarLeaderDecodeStrategy.NewVarLeaderDataSentence(dataSentence.VarLeaderSentence);

            // Always reports success; an incomplete ensemble shows up only as null sub-sentences.
            return true;
        }
    }
}
