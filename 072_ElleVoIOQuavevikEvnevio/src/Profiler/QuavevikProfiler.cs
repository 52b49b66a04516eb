/*
 * Connects a Quavevik profiler to the device framework. Serial input is split into
 * newline-terminated ASCII records, and each record is passed to a sentence strategy for decoding.
 * The result is tallied in DecodeStatus. The constructor builds both the IO strategy and the
 * sentence strategy, which the config, decode and update methods all rely on. Settings are saved
 * as one XML child produced by the strategy, and UpdateConfig replaces them.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.QuavevikEvnevio.Profiler.Views;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    class QuavevikProfiler : Device
    {
        /// <summary>
        /// Shared by every instance and created on the first read of Resources.
        /// </summary>
        private static ResourceDictionary resources;

        public QuavevikProfiler(Guid id) : base(id)
        {
            Name = "Quavevik Profiler";
            // Uses a serial channel, an ASCII transport that splits records at each '\n', and
            // OctantTFP raw recording; the IO id is derived from the device id and the "IO" name.
            IoStrategy = new IoStrategy(
                GuidUtility.Create(id, "IO"),
                () => Name,
                () => new SerialIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n'),
                RawFileFormat.OctantTFP
                );

            QuavevikProfilerDataSentenceStrategy = new QuavevikProfilerDataSentenceStrategy(this);
            // Attaches the strategy's data source as a child of this device's data source.
            DataSource.AddChild(QuavevikProfilerDataSentenceStrategy.DataSource);
        }

        public QuavevikProfilerDataSentenceStrategy QuavevikProfilerDataSentenceStrategy { get; }

        public override System.Xml.Linq.XElement ConfigToXElement(System.Xml.Linq.XElement config)
        {
            // Written before the strategy element; ConfigFromXElement does not read it back.
            config.Add(new XAttribute("Version", "1.0"));
            if (QuavevikProfilerDataSentenceStrategy != null)
            {
                config.Add(QuavevikProfilerDataSentenceStrategy.ToXElement("QuavevikProfiler"));
            }

            return config;
        }

        public override void ConfigFromXElement(System.Xml.Linq.XElement config)
        {
            if (config == null)
            {
                return;
            }
            QuavevikProfilerDataSentenceStrategy.FromXElement(config.Element("QuavevikProfiler"));
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            Decode(e.SysTime, e.Data);
        }

        private void Decode(TimeSpan systemTime, byte[] data)
        {
            if (QuavevikProfilerDataSentenceStrategy != null)
            {
                try
                {
                    // Only a true result counts as a sentence and updates the decode time; a false
                    // result is neither counted nor reported as an error.
                    if (QuavevikProfilerDataSentenceStrategy.Decode(systemTime, data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(Name + " - " + e.Message);
                    DecodeStatus.UpdateExceptions(Name + " - " + e.Message);
                }
            }
            else
            {
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
        }

        public override ResourceDictionary Resources => resources ?? (resources = new ResourceDictionary());

        public override DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }

        public void UpdateConfig(QuavevikProfilerConfiguration config)
        {
            // Builds a new configuration from the caller's object for the strategy, then raises
            // the change notification.
            QuavevikProfilerDataSentenceStrategy.Config = new QuavevikProfilerConfiguration(config);
            NotifyConfigurationChanged();
        }
    }
}
