/*
 * Turns newline-terminated ASCII LCE messages into counter, speed and tension observations. The
 * constructor registers three child data sources under the strategy's own DataSource, which the
 * device attaches to its tree. Decode splits each message, builds an LceDataSentence, publishes
 * only the values that parsed and then announces the sentence. Configuration goes through
 * LceConfig, which holds no settings, so ApplyConfig does nothing.
 */
using ElleVo.Common.Interfaces;
using ElleVo.IO.Belravex.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using System;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.IO.Belravex.Lce.Models
{
    internal class LceDecodeStrategy : DecodeStrategy
    {
        readonly DataSource<DistanceObservation> counterDataSource;
        readonly DataSource<SpeedObservation> speedDataSource;
        readonly DataSource<ForceObservation> tensionDataSource;

        public LceDecodeStrategy(IUniqueName parent)
            : base(parent, "LCE", typeof(LceDataSentence))
        {
            Config = new LceConfig();

            counterDataSource = DataSource.AddChild<DistanceObservation>("Counter", "Counter");
            speedDataSource = DataSource.AddChild<SpeedObservation>("Speed", "Speed");
            tensionDataSource = DataSource.AddChild<ForceObservation>("Tension", "Tension");
        }

        public override XElement ToXElement(XName name)
        {
            // The settings are written as LceConfig's XML under the name the device supplies.
            return Config.ToXElement(name);
        }

        public override void FromXElement(XElement element)
        {
            if (element == null) return;

            Config.FromXElement(element);
            ApplyConfig();
        }

        public override MessageDataType MessageDataType => MessageDataType.LCE;

        public override RawFileFormat RawFileFormat => RawFileFormat.LceOutput;

        public LceConfig Config { get; private set; }

        public void UpdateConfig(LceConfig config)
        {
            if (config == null) return;

            // A copy is stored so that the view model's instance stays separate from the
            // decoder's.
            Config = new LceConfig(config);
            ApplyConfig();
        }

        private void ApplyConfig()
        {
        }

        public override ConfigureDecodeStrategyViewModel CreateConfigureViewModel()
        {
            return new ViewModels.ConfigureLceViewModel(this);
        }

        public override StreamDataTransport CreateTransport(StreamResource streamResource)
        {
            // Each message is one line ending in '\n'.
            return new AsciiDataTransport(streamResource, '\n');
        }

        public override void Decode(TimeSpan systemTime, Byte[] buffer, int offset, int count)
        {
            var message = Encoding.ASCII.GetString(buffer, offset, count);
            // Text after '*' becomes its own field. "HDR,12.0,0.5,3.2*XX" splits into
            // ["HDR","12.0","0.5","3.2","XX"].
            var fields = message.Split(',', '*');
            // A message whose first field is shorter than four characters is dropped without
            // error, though the device still counts it as a sentence.
            if (fields.Length == 0 || fields[0].Length < 4) return;

            // The constructor throws when there are fewer than four fields.
            var dataSentence = new LceDataSentence(systemTime, fields);
            // Each value is published on its own validity, so one bad field doesn't suppress the
            // others. All three observations share the sentence's ActualSystemTime.
            if (dataSentence.Counter.IsValid)
                counterDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.Counter));
            if (dataSentence.Speed.IsValid)
                speedDataSource.Publish(new SpeedObservation(dataSentence.ActualSystemTime, dataSentence.Speed));
            if (dataSentence.Tension.IsValid)
            {
                tensionDataSource.Publish(new ForceObservation(dataSentence.ActualSystemTime, dataSentence.Tension));
            }

            // The sentence is announced even when none of its values were valid.
            NotifyNewDataSentence(dataSentence);
        }
    }
}
