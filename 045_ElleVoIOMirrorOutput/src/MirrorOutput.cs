/*
 * Forwards the raw data received by another device, picked by the user, out through this device's
 * own UDP channel. The config names the source by id. ApplyConfig looks that device up in the
 * shared device controller and moves the RawDataReceived subscription to it. OnRawDataReceived
 * writes each chunk as it arrives and updates the decode counters. OnLoaded attaches, OnUnloaded
 * detaches, and UpdateConfig re-attaches when the dialog changes the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.MirrorOutput.ViewModels;

namespace ElleVo.IO.MirrorOutput
{
    class MirrorOutput : Device
    {
        private readonly IDeviceController deviceController;
        /// <summary>
        /// Device whose RawDataReceived event is handled now; null when no device matches the
        /// configured id.
        /// </summary>
        private Device sourceDevice;

        #region Constructor

        public MirrorOutput(Guid id) : base(id)
        {
            Name = "Mirror Output";
            deviceController = IoC.Get<IDeviceController>();
            Config = new MirrorOutputConfig();

            // Output side: a UDP channel framed by an ASCII transport with '\n' as delimiter,
            // recording raw files as binary.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                                        () => Name,
                                        () => new UdpIOChannel(),
                                        io => new AsciiDataTransport(io.StreamResource, '\n'), 
                                        RawFileFormat.Binary);
        }

        #endregion


        #region Persistence

        public override XElement ConfigToXElement(XElement element)
        {
            element.Add(Config.ToXElement("Config"));
            return element;
        }

        public override void ConfigFromXElement(XElement element)
        {
            // A null element keeps the current config, which is the constructor's default after
            // loading.
            if (element == null)
            {
                return;
            }
            Config.FromXElement(element.Element("Config"));
        }

        #endregion


        #region Properties

        public MirrorOutputConfig Config { get; private set; }

        public IEnumerable<Tuple<Guid, string>> AvailableSourceDevices
        {
            get
            {
                // The "None" entry comes first so the dialog can offer no source, and this device
                // is skipped so it is never offered as its own source.
                yield return new Tuple<Guid, string>(Guid.Empty, "None");
                foreach (var item in deviceController.Devices)
                {
                    if (item.Id == Id)
                    {
                        continue;
                    }
                    yield return new Tuple<Guid, string>(item.Id, item.Name);
                }
            }
        }

        public override ResourceDictionary Resources { get; }

        #endregion

        #region Lifecycle

        public override void OnLoaded()
        {
            base.OnLoaded();
            ApplyConfig();
        }

        public void UpdateConfig(MirrorOutputConfig config)
        {
            // Keeps the given instance itself, not a copy, so callers must not go on editing it
            // afterwards.
            Config = config;
            ApplyConfig();
            NotifyConfigurationChanged();
        }

        private void ApplyConfig()
        {
            // Detach from the old source first; otherwise a switch would leave the old handler
            // attached and both devices would be mirrored.
            if (sourceDevice?.IoStrategy != null)
            {
                sourceDevice.IoStrategy.RawDataReceived -= OnRawDataReceived;
            }

            // If no device matches the id, sourceDevice becomes null and nothing is subscribed.
            sourceDevice = deviceController?.Devices.FirstOrDefault(i => i.Id == Config.SourceDeviceId);

            if (sourceDevice?.IoStrategy != null)
            {
                sourceDevice.IoStrategy.RawDataReceived += OnRawDataReceived;
            }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            if (sourceDevice?.IoStrategy != null)
            {
                sourceDevice.IoStrategy.RawDataReceived -= OnRawDataReceived;
            }
        }

        #endregion

        #region OnRawDataReceived

        private void OnRawDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            try
            {
                // Each chunk is written with its offset and count and counted as one sentence.
                // Failures are counted instead of rethrown, so they don't escape into the source
                // device's event.
                IoStrategy.WriteData(e.Data, e.Offset, e.Count);
                DecodeStatus.Sentences++;
                DecodeStatus.PetTheDog();
            }
            catch
            {
                DecodeStatus.Exceptions++;
            }
        }

        #endregion

        #region CreateViewModel

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        #endregion
    }
}
