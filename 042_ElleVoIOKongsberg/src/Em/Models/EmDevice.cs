/*
 * Sets up a device for an EM multibeam feed. A UDP channel on loopback port 9999 feeds an
 * EmDataTransport. Each received chunk reaches HandleReceivedDeviceData and is handed to
 * EmDecodeStrategy. A successful decode raises the sentence count and pets the decode watchdog,
 * while any exception is counted and traced instead of propagating. The strategy's data source is
 * attached under the device's own, so published observations appear in the device tree. Device
 * configuration XML is returned unchanged and ignored on load.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows;
using ElleVo.Geodetics;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Kongsberg.Em.ViewModels;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.Kongsberg.Em.Models
{
    internal class EmDevice : Device
    {
        private readonly ILogger<EmDevice> logger;

        public EmDevice(Guid id, ILogger<EmDevice> logger)
            : base(id)
        {
            this.logger = logger;
            Name = "EM All Multibeam";
            // Decode status expects an update at least once per second.
            DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(1);
            // Channel and transport are passed as factory lambdas; the transport wraps whatever
            // stream resource the created channel exposes, and raw data is tagged with the Em file
            // format.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                () => Name,
                () => new UdpIOChannel(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 9999)),
                (io) => new EmDataTransport(io.StreamResource),
                RawFileFormat.Em);

            EmDecodeStrategy = new EmDecodeStrategy(this, logger);
            DataSource.AddChild(EmDecodeStrategy.DataSource);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
        }

        public EmDecodeStrategy EmDecodeStrategy { get; }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        public override IEnumerable<IoStrategy> IoStrategies
        {
            get
            {
                yield return IoStrategy;
            }
        }

        private static ResourceDictionary resources;
        public override ResourceDictionary Resources
        {
            get
            {
                // The field is static, so one empty dictionary is created on first access and
                // shared by every EmDevice.
                return resources ?? (resources = new ResourceDictionary());
            }
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try {
                // Decode either returns true or throws, so in practice every packet adds either a
                // sentence or an exception.
                if (EmDecodeStrategy.Decode(e.SysTime, e.Data)) {
                    DecodeStatus.Sentences++;
                    DecodeStatus.PetTheDog();
                }
            }
            catch (System.Exception) {
                DecodeStatus.Exceptions++;
                System.Diagnostics.Trace.WriteLine("Exception in Lodestar Handle Received Data");
            }
        }

        /// <summary>
        /// Reports a failed write as false instead of throwing; the false flag is passed to
        /// WriteData as given.
        /// </summary>
        private bool SendMessage(byte[] buffer, int offset, int count)
        {
            try	{
                IoStrategy.WriteData(buffer, offset, count, false);
                return true;
            }
            catch (Exception){
                return false;
            }
        }
    }
}
