/*
 * Decodes newline-terminated ASCII PZUPT sentences and routes them to two observation trees. The
 * constructor creates Accepted and Raw child nodes, each wrapped in its own HaloCamDataSource.
 * Decode checks the checksum when one is present, splits the text on commas and the asterisk, and
 * builds a HaloCamDataSentence. It publishes to Accepted only when the target count meets the
 * configured minimum, while Raw receives every sentence that parses. Configuration is read and
 * written as XML through HaloCamConfig.
 */
using ElleVo.Common.Interfaces;
using ElleVo.IO.Zupt.ViewModels;
using ElleVo.IO.Zupt.HaloCam.Models;
using ElleVo.IO.Zupt.HaloCam.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using System;
using System.Text;
using System.Xml.Linq;


namespace ElleVo.IO.Zupt.HaloCam.Models
{
    internal class HaloCamDecodeStrategy : DecodeStrategy
    {
        private readonly HaloCamDataSource acceptedDataSource;
        private readonly HaloCamDataSource rawDataSource;

        public HaloCamDecodeStrategy(IUniqueName parent)
			: base(parent, "PZUPT", typeof(HaloCamDataSentence))
        {
            Config = new HaloCamConfig();

            acceptedDataSource = new HaloCamDataSource(DataSource.AddChild("Accepted", "Accepted"));
            rawDataSource = new HaloCamDataSource(DataSource.AddChild("Raw", "Raw"));
        }

        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public override void FromXElement(XElement element)
        {
            if (element == null) { return; }

            Config.FromXElement(element);
            ApplyConfig();
        }

        public override MessageDataType MessageDataType
        {
            get { return MessageDataType.HaloCAM; }
        }

        public override RawFileFormat RawFileFormat { get { return RawFileFormat.HaloCam; } }

        public HaloCamConfig Config { get; private set; }

        public void UpdateConfig(HaloCamConfig config)
        {
            if (config == null)
                return;

            // Stores a new HaloCamConfig built from the argument rather than the caller's
            // instance.
            Config = new HaloCamConfig(config);
            ApplyConfig();
        }

        void ApplyConfig() { }

        public override StreamDataTransport CreateTransport(StreamResource streamResource)
        {
			return new AsciiDataTransport(streamResource, '\n');
        }

        public override ConfigureDecodeStrategyViewModel CreateConfigureViewModel()
        {
            return new ConfigureHaloCamViewModel(this);
        }

        public override void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            string message = Encoding.ASCII.GetString(buffer, offset, count);

            // A sentence without a checksum skips validation; one with a wrong checksum throws
            // before any field is parsed.
            if (NmeaSentence.HasChecksum(message) && !NmeaSentence.IsChecksumValid(message))
                throw new ArgumentException("Invalid checksum");

            var fields = message.Split(',', '*');
            var haloCamMsg = HaloCamDataSentence.Create(systemTime, fields);

            // A missing count reads as -1, so with a minimum of 2 a sentence reporting 3 targets
            // goes to both Accepted and Raw, while one reporting -1 goes only to Raw.
            if (haloCamMsg.TotalOfTargetsSeen >= Config.MinimumTargetsFilter)
            {
                acceptedDataSource.Publish(haloCamMsg);
            }
            

            rawDataSource.Publish(haloCamMsg);
        }
    }
}
