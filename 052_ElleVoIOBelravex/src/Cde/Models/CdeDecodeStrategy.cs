/*
 * Decodes ASCII CDE sentences into observations for two cable engines. Each call to Decode splits
 * one sentence, builds a CdeDataSentence, and publishes the raw count, corrected count and tension
 * for each engine whose values parsed. It keeps the previous sentence so it can derive a speed
 * from the change in count over the change in PLC time. The corrections come from Config, which is
 * replaced with a copy by UpdateConfig or filled from XML. The configure view model edits its own
 * copy before saving.
 */
using System;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.IO.Belravex.Cde.ViewModels;
using ElleVo.IO.Belravex.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Belravex.Cde.Models
{
    /// <summary>
    /// Decodes CDE message
    /// </summary>
    internal class CdeDecodeStrategy : DecodeStrategy
    {
        #region Constructor

        /// <summary>
        /// Both engines get child sources with the same names; the separate engine parents keep the
        /// two sets apart.
        /// </summary>
        public CdeDecodeStrategy(IUniqueName parent) : base(parent, "CDE", typeof(CdeDataSentence))
        {
            // configuration
            Config = new CdeConfig();

            // initialise the data sources
            var engine1DataSource = DataSource.AddChild("CableEngine1", "Cable Engine 1", "Cable Engine 1");
            counter1DataSource = engine1DataSource.AddChild<DistanceObservation>("Count", "Count");
            counter1CorrectedDataSource = engine1DataSource.AddChild<DistanceObservation>("CountCorrected", "Count (Corrected)");
            calculatedSpeed1DataSource = engine1DataSource.AddChild<SpeedObservation>("SpeedCalculated", "Speed (Calculated)");
            tension1DataSource = engine1DataSource.AddChild<ForceObservation>("Tension", "Tension");

            var engine2DataSource = DataSource.AddChild("CableEngine2", "Cable Engine 2", "Cable Engine 2");
            counter2DataSource = engine2DataSource.AddChild<DistanceObservation>("Count", "Count");
            counter2CorrectedDataSource = engine2DataSource.AddChild<DistanceObservation>("CountCorrected", "Count (Corrected)");
            calculatedSpeed2DataSource = engine2DataSource.AddChild<SpeedObservation>("SpeedCalculated", "Speed (Calculated)");
            tension2DataSource = engine2DataSource.AddChild<ForceObservation>("Tension", "Tension");
        }

        #endregion

        #region Overridable Methods

        public override MessageDataType MessageDataType => MessageDataType.CDE;

        public override RawFileFormat RawFileFormat => RawFileFormat.CDE;

        #endregion

        #region Configuration

        public CdeConfig Config { get; private set; }

        /// <summary>
        /// A copy is stored, so later edits to the caller's instance, such as the view model's
        /// working copy, do not reach the decoder until they are saved again; null is ignored.
        /// </summary>
        public void UpdateConfig(CdeConfig config)
        {
            if (config == null)
            {
                return;
            }

            Config = new CdeConfig(config);
            ApplyConfig();
        }

        /// <inheritdoc />
        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        /// <inheritdoc />
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Values load into the existing Config in place, so any setting absent from the
            // element keeps its current value.
            Config.FromXElement(element);
            ApplyConfig();
        }

        private void ApplyConfig()
        {
        }

        #endregion

        #region Transport

        public override StreamDataTransport CreateTransport(StreamResource streamResource)
        {
            return new AsciiDataTransport(streamResource, '\n');
        }

        #endregion

        #region View Methods

        public override ConfigureDecodeStrategyViewModel CreateConfigureViewModel()
        {
            return new ConfigureCdeViewModel(this);
        }

        #endregion

        #region Sample Publishing

        private readonly DataSource<DistanceObservation> counter1DataSource;
        private readonly DataSource<DistanceObservation> counter1CorrectedDataSource;
        private readonly DataSource<SpeedObservation> calculatedSpeed1DataSource;
        private readonly DataSource<ForceObservation> tension1DataSource;

        private readonly DataSource<DistanceObservation> counter2DataSource;
        private readonly DataSource<DistanceObservation> counter2CorrectedDataSource;
        private readonly DataSource<SpeedObservation> calculatedSpeed2DataSource;
        private readonly DataSource<ForceObservation> tension2DataSource;

        #endregion

        #region Parsing

        /// <summary>
        /// The last sentence that parsed, used as the baseline for the next speed; it is null until
        /// the first sentence parses.
        /// </summary>
        private CdeDataSentence previousCdeDataSentence;

        public override void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // The bytes are read as ASCII and split on both commas and asterisks, so text after a
            // '*' becomes a field of its own, and fields past Flag2 are not read.
            var sentence = Encoding.ASCII.GetString(buffer, offset, count);

            // split sentence
            string[] delimiters = { ",", "*" };
            var fields = sentence.Split(delimiters, StringSplitOptions.None);

            // ignore sentences that don't have a header
            if (fields.Length == 0 || fields[0].Length < 4)
            {
                return;
            }

            // parse the data sentence
            var cdeDataSentence = new CdeDataSentence(systemTime, fields);

            // publish counter and tension
            if (cdeDataSentence.Counter1.IsValid)
            {
                counter1DataSource.Publish(new DistanceObservation(cdeDataSentence.ActualSystemTime, cdeDataSentence.Counter1));
                counter1CorrectedDataSource.Publish(new DistanceObservation(cdeDataSentence.ActualSystemTime, cdeDataSentence.Counter1.Add(Config.Cable1CMinusO).Multiply(Config.Cable1Scalar)));
            }
            if (cdeDataSentence.Tension1.IsValid)
            {
                tension1DataSource.Publish(new ForceObservation(cdeDataSentence.ActualSystemTime, cdeDataSentence.Tension1));
            }
            
            // publish counter and tension
            if (cdeDataSentence.Counter2.IsValid)
            {
                counter2DataSource.Publish(new DistanceObservation(cdeDataSentence.ActualSystemTime, cdeDataSentence.Counter2));
                counter2CorrectedDataSource.Publish(new DistanceObservation(cdeDataSentence.ActualSystemTime, cdeDataSentence.Counter2.Add(Config.Cable2CMinusO).Multiply(Config.Cable2Scalar)));
            }
            if (cdeDataSentence.Tension2.IsValid)
            {
                tension2DataSource.Publish(new ForceObservation(cdeDataSentence.ActualSystemTime, cdeDataSentence.Tension2));
            }

            // publish calculated speed (if we have a previous comparison)
            if (previousCdeDataSentence != null)
            {
                var communicationDelta = cdeDataSentence.PlcTimeStamp - previousCdeDataSentence.PlcTimeStamp;
                if (communicationDelta > TimeSpan.Zero)
                {
                    if (cdeDataSentence.Counter1.IsValid && previousCdeDataSentence.Counter1.IsValid)
                    {
                        var deltaCount = cdeDataSentence.Counter1 - previousCdeDataSentence.Counter1;
                        var speed = Speed.FromMetersPerSecond(deltaCount.Metres / communicationDelta.TotalSeconds);
                        calculatedSpeed1DataSource.Publish(new SpeedObservation(cdeDataSentence.ActualSystemTime, speed));
                    }

                    if (cdeDataSentence.Counter2.IsValid && previousCdeDataSentence.Counter2.IsValid)
                    {
                        var deltaCount = cdeDataSentence.Counter2 - previousCdeDataSentence.Counter2;
                        var speed = Speed.FromMetersPerSecond(deltaCount.Metres / communicationDelta.TotalSeconds);
                        calculatedSpeed2DataSource.Publish(new SpeedObservation(cdeDataSentence.ActualSystemTime, speed));
                    }
                }
            }
            // The previous sentence is replaced even when its counts were invalid, so a speed for
            // an engine needs two consecutive sentences with valid counts for that engine.
            previousCdeDataSentence = cdeDataSentence;

            NotifyNewDataSentence(cdeDataSentence);
        }

        #endregion
    }
}
