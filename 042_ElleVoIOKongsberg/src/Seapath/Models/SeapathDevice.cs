/*
 * Abstract base for Seapath devices. It forwards each received slice to the strategy a subclass
 * supplies and keeps the decode counts.
 */
using System;
using System.Windows;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    internal abstract class SeapathDevice : Device
    {
        private static ResourceDictionary resources;

        protected SeapathDevice(Guid id) : base(id)
        {
        }

        public override ResourceDictionary Resources
        {
            // The dictionary is static, so it is created once and shared by all Seapath devices.
            get { return (resources) ?? (resources = new ResourceDictionary()); }
        }

        protected abstract SeapathDecodeStrategy SeapathDecodeStrategy { get; }

        public abstract void ConfigureDeviceSettings();

        /// <summary>
        /// A true result counts a sentence, records its system time and pets the watchdog. A false
        /// result counts an error. A thrown exception counts an exception and goes no further.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                var result = SeapathDecodeStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count);
                if (result)
                {
                    DecodeStatus.Sentences++;
                    DecodeStatus.LastDecodeSysTime = e.SysTime;
                    DecodeStatus.PetTheDog();
                }
                else
                {
                    DecodeStatus.Errors++;
                }
            }
            catch (Exception)
            {
                DecodeStatus.Exceptions++;
            }
        }

    }
}
