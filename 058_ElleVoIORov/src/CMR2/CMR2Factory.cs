/*
 * Exports a factory through MEF that builds a CMR2 device. The device reads newline-framed ASCII
 * from a serial channel and hands each received chunk to its decode strategy. On each periodic
 * tick, set to one second, it writes whatever output messages the strategy returns back out
 * through the same IO strategy. Decode settings are saved and restored under a "DecodeConfig"
 * child element, applied when the device loads, and the strategy is disposed on unload.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.Rov.CMR2.Models;
using ElleVo.IO.Rov.CMR2.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.IO.Rov.CMR2
{
    [Export(typeof(IDeviceFactory)), DeviceMetadata(typeof(CMR2Device), "CMR2 Rov")]
    public class CMR2Factory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new CMR2Device(id);
        }
    }

    class CMR2Device : Device
    {
        readonly CMR2DecodeStrategy cmr2DecodeStrategy;

		public CMR2Device(Guid id) : base(id)
		{
			Name = "CMR2 ROV";
            // The IO strategy gets its own id derived from the device id with "IO". The name is
            // passed as a lambda, so it is read when needed. The transport splits incoming text at
            // each '\n'.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => { return new SerialIOChannel(); },
               (io) => { return new AsciiDataTransport(io.StreamResource, '\n'); },               
               RawFileFormat.AsciiMixed);
            
			cmr2DecodeStrategy = new CMR2DecodeStrategy(this);

            // This reads the property, which returns the field assigned just above, so this line
            // must stay after that assignment.
            DataSource.AddChild(CMR2DecodeStrategy.DataSource);
        }

        public CMR2DecodeStrategy CMR2DecodeStrategy
        {
            get { return cmr2DecodeStrategy; }
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(CMR2DecodeStrategy.ToXElement("DecodeConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null) return;
            CMR2DecodeStrategy.FromXElement(element.Element("DecodeConfig"));
        }

        public override void OnLoaded()
        {
            // Config is applied before the periodic interval is set and base loading runs, so the
            // first tick already uses the restored settings.
            CMR2DecodeStrategy.ApplyConfig();
            SetPeriodicInterval(TimeSpan.FromSeconds(1));
            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            CMR2DecodeStrategy?.Dispose();
        }

        public void UpdateConfig(CMR2Config config)
        {
            if (config == null) return;            
            CMR2DecodeStrategy.UpdateConfig(config);
            NotifyConfigurationChanged();
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                CMR2DecodeStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count);
                // Sentences are counted and the watchdog is fed only when Decode returns without
                // throwing. A failing chunk is recorded as an exception with its UTC time instead.
                DecodeStatus.Sentences++;
                DecodeStatus.PetTheDog();
            }
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), ex.Message, null);
            }
        }
        protected override void OnPeriodic()
        {
            try
            {
                // A throw here stops writing the rest of this tick's records. The catch keeps it
                // from reaching the caller, and the next tick tries again.
                var records = CMR2DecodeStrategy.GetOutputMessages();
                foreach (var record in records)
                {
                    IoStrategy.WriteData(record, 0, record.Length, false);
                }
            }
            catch
            {
                //Not critical.
            }
        }
        
        public override ResourceDictionary Resources
        {
            get
            {
                return null;
            }
        }

        public override ElleVo.IODevice.ViewModels.DeviceViewModel CreateViewModel()
		{
			return new MainViewModel(this);
		}
    }
}
