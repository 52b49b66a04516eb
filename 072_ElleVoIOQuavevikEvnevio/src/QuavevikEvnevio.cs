/*
 * Connects a serial device to the decoding pipeline. Received data arrives in
 * HandleReceivedDeviceData and goes to Decode, which hands it to the single sentence strategy
 * built in the constructor. Each successful decode updates the shared DecodeStatus counters. The
 * strategy's data source is attached as a child of the device's source, and its settings are
 * nested inside the device's XML configuration.
 */
using System;
using System.Windows;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.IO.QuavevikEvnevio.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using System.Xml.Linq;

namespace ElleVo.IO.QuavevikEvnevio
{
    public class QuavevikEvnevio : Device
	{
		private static ResourceDictionary resources;
        private readonly QuavevikEvnevioDataSentenceStrategy quavevikEvnevioDataSentenceStrategy;

        public QuavevikEvnevio(Guid id) : base(id)
		{
			Name = "QuavevikEvnevio";
			// Builds a serial channel whose stream feeds an ASCII transport, with '\n' passed as
			// the delimiter character.
			IoStrategy = new IoStrategy(
				GuidUtility.Create(id, "IO"),
				() => Name,
				() => new SerialIOChannel(),
				io => new AsciiDataTransport(io.StreamResource, '\n'),
				RawFileFormat.QuavevikEvnevio);

			quavevikEvnevioDataSentenceStrategy = new QuavevikEvnevioDataSentenceStrategy(this);
			DataSource.AddChild(quavevikEvnevioDataSentenceStrategy.DataSource);
		}

		public override XElement ConfigToXElement(XElement config)
		{
			config.Add(new XAttribute("Version", "1.0"));

            if (quavevikEvnevioDataSentenceStrategy != null)
            {
                // The element name QuavevikEvnevio is the one ConfigFromXElement looks up, so
                // saving and loading must keep it the same.
                config.Add(quavevikEvnevioDataSentenceStrategy.ToXElement("QuavevikEvnevio"));
            }

            return config;
		}

		public override void ConfigFromXElement(XElement config)
		{
            if (config == null)
            {
                return;
            }

            // When that element is absent, Element returns null and the strategy returns without
            // changing Latency.
            quavevikEvnevioDataSentenceStrategy.FromXElement(config.Element("QuavevikEvnevio"));
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            Decode(e.SysTime, e.Data);
        }

        public QuavevikEvnevioDataSentenceStrategy QuavevikEvnevioDataSentenceStrategy => quavevikEvnevioDataSentenceStrategy;

        private void Decode(TimeSpan systemTime, byte[] data)
        {
            if (quavevikEvnevioDataSentenceStrategy != null)
            {
                try
                {
                    // Only blocks starting with "%D" return true, and other blocks are neither
                    // counted nor reported. Parse failures inside the sentence constructor throw
                    // and end up in the catch below.
                    if (quavevikEvnevioDataSentenceStrategy.Decode(systemTime, data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(Name + " - " + ex.Message);
                    DecodeStatus.UpdateExceptions(Name + " - " + ex.Message);
                }
            }
            else
            {
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
        }

        /// <summary>
        /// The dictionary is static, so every instance shares one empty dictionary, created on
        /// first access.
        /// </summary>
        public override ResourceDictionary Resources => resources ?? (resources = new ResourceDictionary());

        public override DeviceViewModel CreateViewModel() => new MainViewModel(this);
    }
}
