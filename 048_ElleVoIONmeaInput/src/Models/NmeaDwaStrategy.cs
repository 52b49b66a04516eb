/*
 * Decodes DWA sentences for a port and a starboard cable engine. For each engine it publishes a
 * raw count, a count multiplied by a configurable scalar, speed, tension and mode. The constructor
 * builds two parent sources with the same child layout, and Decode fills them side by side,
 * checking each numeric value on its own. Both scalars start at 1.0. ToXElement writes them and
 * FromXElement reads them back, falling back to 1.0 when an element is absent.
 */
namespace ElleVo.IO.NmeaInput.Models
{
    #region

    using System;
    using System.Xml.Linq;
    using Common.Interfaces;
    using NavViewCore.Observations;

    #endregion

    public class NmeaDwaStrategy : NmeaStrategy
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="NmeaDwaStrategy"/> class.</summary>
        /// <param name="parent">The factory.</param>
        public NmeaDwaStrategy(IUniqueName parent) : base(parent, "DWA", typeof(NmeaDwa))
        {
            // Starting at 1.0 makes the scaled count equal the raw count until another factor is
            // set or loaded.
            PortEngineCableCountScalar = 1.0;
            // Groups the port engine's sources under one parent; the starboard block repeats the
            // same child keys, so each key is unique only within its parent.
            var portCableEngineDataSource = DataSource.AddChild(
                "PortCableEngine",
                "Port Cable Engine",
                "Port Cable Engine");
            PortEngineCountDataSource = portCableEngineDataSource
                .AddChild<DistanceObservation>("Count", "Count");
            ScaledPortEngineCountDataSource = portCableEngineDataSource
                .AddChild<DistanceObservation>(
                "ScaledCount",
                "Scaled Count");
            PortCableEngineSpeedDataSource = portCableEngineDataSource
                .AddChild<SpeedObservation>("Speed", "Speed"); ;
            // The force source is keyed "Force" but labelled "Tension".
            PortCableEngineForceDataSource = portCableEngineDataSource
                .AddChild<ForceObservation>("Force", "Tension");
            PortCableEngineModeDataSource = portCableEngineDataSource
                .AddChild<StringObservation>("Mode", "Mode");

            StbdEngineCableCountScalar = 1.0;
            var stbdCabledEngineDataSource = DataSource.AddChild(
                "StbdCableEngine",
                "Starboard Cable Engine",
                "Stbd Cable Engine");
            StbdEngineCountDataSource = stbdCabledEngineDataSource
                .AddChild<DistanceObservation>("Count", "Count");
            ScaledStbdEngineCountDataSource = stbdCabledEngineDataSource
                .AddChild<DistanceObservation>(
                "ScaledCount",
                "Scaled Count");
            StbdCableEngineSpeedDataSource = stbdCabledEngineDataSource
                .AddChild<SpeedObservation>("Speed", "Speed");
            StbdCableEngineForceDataSource = stbdCabledEngineDataSource
                .AddChild<ForceObservation>("Force", "Tension");
            StbdCableEngineModeDataSource = stbdCabledEngineDataSource
                .AddChild<StringObservation>("Mode", "Mode");
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Multiplies the port count before it reaches ScaledPortEngineCountDataSource. For
        /// example, a count of 120 with a scalar of 0.5 is published as 60 on the scaled source and
        /// as 120 on the raw one.
        /// </summary>
        public double PortEngineCableCountScalar { get; set; }

        /// <summary>
        /// Same role for the starboard engine, applied to StbdCableEngineCount before
        /// ScaledStbdEngineCountDataSource.
        /// </summary>
        public double StbdEngineCableCountScalar { get; set; }

        /// <summary>Gets the port cable engine count data source.</summary>
        public DataSource<DistanceObservation> PortEngineCountDataSource { get; }

        public DataSource<DistanceObservation> ScaledPortEngineCountDataSource { get; }

        public DataSource<SpeedObservation> PortCableEngineSpeedDataSource { get; }

        public DataSource<ForceObservation> PortCableEngineForceDataSource { get; }

        public DataSource<StringObservation> PortCableEngineModeDataSource { get; }

        public DataSource<DistanceObservation> StbdEngineCountDataSource { get; }

        public DataSource<DistanceObservation> ScaledStbdEngineCountDataSource { get; }

        public DataSource<SpeedObservation> StbdCableEngineSpeedDataSource { get; }

        public DataSource<ForceObservation> StbdCableEngineForceDataSource { get; }

        public DataSource<StringObservation> StbdCableEngineModeDataSource { get; }
        #endregion Public Properties

        #region Public Methods and Operators
        /// <summary>Convert the strategy to XML.</summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="XElement"/>.</returns>
        public override XElement ToXElement(XName name)
        {
            // initialize using the base class
            XElement stategy = base.ToXElement(name);
            // The scalars are added after the base content, as elements whose names FromXElement
            // reads back.
            stategy.Add(new XElement("PortEngineCableCountScalar", PortEngineCableCountScalar));
            stategy.Add(new XElement("StbdEngineCableCountScalar", StbdEngineCableCountScalar));
            return stategy;
        }

        public override void FromXElement(XElement xElement)
        {
            // Base state is restored first; then each scalar is read by element name, where a
            // missing element casts to null and the ?? turns it into 1.0.
            base.FromXElement(xElement);
            PortEngineCableCountScalar = (double?)xElement.Element("PortEngineCableCountScalar") ?? 1.0;
            StbdEngineCableCountScalar = (double?)xElement.Element("StbdEngineCableCountScalar") ?? 1.0;
        }

        /// <summary>The is match.</summary>
        /// <param name="fields">The fields.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool IsMatch(string[] fields)
        {
            // Matches on the suffix of the first field only; fields must have at least one
            // element.
            return fields[0].EndsWith("DWA");
        }

        /// <summary>The decode.</summary>
        /// <param name="systemTime"></param>
        /// <param name="split">The split.</param>
        /// <param name="data">The data.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var dwa = new NmeaDwa(systemTime, split) { Latency = Latency, Data = data };
            // Raw and scaled counts come out of one validity check, so they are always published
            // together with the same timestamp.
            if (dwa.PortCableEngineCount.IsValid)
            {
                PortEngineCountDataSource.Publish(new DistanceObservation(dwa.ActualSystemTime, dwa.PortCableEngineCount));
                ScaledPortEngineCountDataSource.Publish(
                    new DistanceObservation(dwa.ActualSystemTime, dwa.PortCableEngineCount.Multiply(PortEngineCableCountScalar)));
            }

            if (dwa.PortCableEngineSpeed.IsValid)
            {
                PortCableEngineSpeedDataSource.Publish(new SpeedObservation(dwa.ActualSystemTime, dwa.PortCableEngineSpeed));
            }

            if (dwa.PortCableEngineForce.IsValid)
            {
                PortCableEngineForceDataSource.Publish(new ForceObservation(dwa.ActualSystemTime, dwa.PortCableEngineForce));
            }

            // Mode has no validity check and is published for every sentence as the ToString()
            // text of the parsed mode.
            PortCableEngineModeDataSource.Publish(new StringObservation(dwa.ActualSystemTime, dwa.PortCableEngineMode.ToString()));

            if (dwa.StbdCableEngineCount.IsValid)
            {
                StbdEngineCountDataSource.Publish(new DistanceObservation(dwa.ActualSystemTime, dwa.StbdCableEngineCount));
                ScaledStbdEngineCountDataSource.Publish(
                    new DistanceObservation(dwa.ActualSystemTime, dwa.StbdCableEngineCount.Multiply(StbdEngineCableCountScalar)));
            }

            if (dwa.StbdCableEngineSpeed.IsValid)
            {
                StbdCableEngineSpeedDataSource.Publish(new SpeedObservation(dwa.ActualSystemTime, dwa.StbdCableEngineSpeed));
            }

            if (dwa.StbdCableEngineForce.IsValid)
            {
                StbdCableEngineForceDataSource.Publish(new ForceObservation(dwa.ActualSystemTime, dwa.StbdCableEngineForce));
            }

            StbdCableEngineModeDataSource.Publish(new StringObservation(dwa.ActualSystemTime, dwa.StbdCableEngineMode.ToString()));

            // Runs for every DWA sentence, even when no numeric field was valid, so such a
            // sentence still marks the input as fresh.
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(dwa);
            return true;
        }

        #endregion Public Methods and Operators
    }
}
