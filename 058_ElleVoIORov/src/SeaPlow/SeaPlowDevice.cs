/*
 * Creates SeaPlow plow devices through a MEF-exported factory and connects each one to a serial
 * channel read through an ASCII transport delimited by '\n'. A SeaPlowDecodeStrategy owns the
 * decode settings. They are saved and restored as a "DecodeConfig" XML element, applied when the
 * device loads, and replaced from the configuration dialog through UpdateConfig. Each received
 * chunk is passed to the strategy and counted in DecodeStatus. A one-second periodic callback
 * pulls the strategy's output messages and writes them out over the same IO strategy. Unloading
 * runs the base teardown before the strategy is disposed.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.Rov.SeaPlow.Models;
using ElleVo.IO.Rov.SeaPlow.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Rov.SeaPlow
{
    /// <summary>
    /// Device Factory for SeaPlow Plow
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(SeaPlowDevice), "SeaPlow Plow")]
    public class SeaPlowFactory : IDeviceFactory
    {
        /// <summary>
        /// Create a new instance of the Device
        /// </summary>
        /// <param name="id">The unique identify number of the device</param>
        /// <returns>The newly created device</returns>
        public Device CreateDevice(Guid id)
        {
            return new SeaPlowDevice(id);
        }
    }

    internal class SeaPlowDevice : Device
    {
        private readonly SeaPlowDecodeStrategy seaPlowDecodeStrategy;

        public SeaPlowDevice(Guid id)
            : base(id)
        {
            Name = "SeaPlow Plow";

            // The IO strategy's Guid is derived from the device id and "IO". The name is passed as
            // a lambda, so it reads Name each time it is called instead of copying it now.
            IoStrategy = new IoStrategy(
                GuidUtility.Create(id, "IO"),
                () => Name,
                () =>
                {
                    return new SerialIOChannel();
                },
                (io) =>
                {
                    return new AsciiDataTransport(io.StreamResource, '\n');
                },
                RawFileFormat.SerialLine);

            seaPlowDecodeStrategy = new SeaPlowDecodeStrategy(this);
            DataSource.AddChild(SeaPlowDecodeStrategy.DataSource);
        }

        public SeaPlowDecodeStrategy SeaPlowDecodeStrategy => seaPlowDecodeStrategy;

        #region Configuration

        public override XElement ConfigToXElement(XElement config)
        {
            // ConfigFromXElement reads the same "DecodeConfig" name back, so the two names must
            // change together.
            config.Add(SeaPlowDecodeStrategy.ToXElement("DecodeConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // If there is no "DecodeConfig" child, Element returns null and that null is passed on
            // to FromXElement.
            SeaPlowDecodeStrategy.FromXElement(element.Element("DecodeConfig"));
        }

        #endregion

        #region Lifecycle

        public override void OnLoaded()
        {
            SeaPlowDecodeStrategy.ApplyConfig();

            // Sets the interval at which OnPeriodic is called to one second.
            SetPeriodicInterval(TimeSpan.FromSeconds(1));
            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            SeaPlowDecodeStrategy?.Dispose();
        }

        #endregion

        #region Periodic

        protected override void OnPeriodic()
        {
            // Any exception while fetching or writing messages is swallowed. A failure partway
            // through the loop skips only the remaining messages of that tick.
            try
            {
                var messages = SeaPlowDecodeStrategy.GetOutputMessages();
                foreach (var message in messages)
                {
                    IoStrategy.WriteData(message, 0, message.Length);
                }
            }
            catch
            {
                // ignore
            }
        }

        #endregion


        public void UpdateConfig(SeaPlowConfig config)
        {
            if (config == null)
            {
                return;
            }

            SeaPlowDecodeStrategy.UpdateConfig(config);
            // Raised only after the strategy already holds the new settings.
            NotifyConfigurationChanged();
        }

        #region Decode

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // Only a chunk that decodes without throwing increments Sentences and calls
                // PetTheDog.
                SeaPlowDecodeStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count);
                DecodeStatus.Sentences++;
                DecodeStatus.PetTheDog();
            }
            catch (Exception ex)
            {
                // A failing chunk is recorded with its system time converted to UTC and the
                // exception message, and it is not counted as a sentence.
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), ex.Message);
            }
        }

        #endregion

        #region View Models

        public override ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel() => new MainViewModel(this);

        #endregion
    }
}
