/*
 * Abstract base for decoding Schilling sentences. The constructor builds a data source for the
 * sentence type, with child sources for heading, elevation, pitch-roll and altitude, and
 * subclasses publish into these from Decode. Settings live in a SchillingDecodeStrategyConfig,
 * which is round-tripped through XML. UpdateConfig copies the config's latency into Latency.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Schilling
{
    public abstract class SchillingDecodeStrategy : DataSentenceStrategy, IDecodeDataSentence
    {
        /// <summary>
        /// These sources are public fields that are created in the constructor and published to by
        /// a subclass's Decode.
        /// </summary>
        public DataSource<HeadingObservation> HeadingDataSource;
        public DataSource<PitchRollObservation> PitchRollDataSource;
        public DataSource<ElevationObservation> ElevationDataSource;
        public DataSource<DistanceObservation> AltitudeDataSource;

        public abstract bool Decode(TimeSpan systemTime, byte[] data);

        protected SchillingDecodeStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            // A base default config that subclass constructors replace with their own config type.
            Config = new SchillingDecodeStrategyConfig();

            DataSource = DataSourceFactory.CreateForDataSentence(UniqueName.CreateForNamespace(parent.Id, category), dataSentenceType, this);

            HeadingDataSource = DataSource.AddChild<HeadingObservation>("HeadingObservation", "Heading");
            // The elevation source comes from its own factory, with the vertical CRS supplied by a
            // lambda and so read when called. It is attached as a child on the next line.
            ElevationDataSource = ElleVo.NavViewCore.Observations.ElevationDataSource.Create(Id, "ElevationObservation", () => Geodesy.Instance.VerticalCrs);
            DataSource.AddChild(ElevationDataSource);
            PitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRollObservation", "Pitch-Roll");
            AltitudeDataSource = DataSource.AddChild<DistanceObservation>("AltitudeObservation", "Altitude");
        }

        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        /// <summary>
        /// This parses into a base config, so only Latency is read. Subclasses with extra settings
        /// override it.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            var config = new SchillingDecodeStrategyConfig();
            config.FromXElement(xElement);

            UpdateConfig(config);
        }

        public SchillingDecodeStrategyConfig Config { get; protected set; }

        /// <summary>
        /// The config is stored by reference, not copied.
        /// </summary>
        public virtual void UpdateConfig(SchillingDecodeStrategyConfig config)
        {
            Config = config;
            Latency = config.Latency;
        }

        public TimeSpan Latency { get; internal set; }

        public override void Dispose() { }
    }
}
