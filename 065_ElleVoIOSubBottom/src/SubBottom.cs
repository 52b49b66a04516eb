/*
 * Wires a sub-bottom profiler device together: a serial channel feeds an ASCII transport split on
 * newlines, each received buffer goes to the current decode strategy, and the outcome is tallied
 * in DecodeStatus. The DecodeStrategy property owns the strategy's lifetime. Whenever the strategy
 * is replaced, it attaches the new strategy's data source to the device's tree and rebuilds the
 * transport and raw-recording format. Configuration is saved as a Strategy child element, which
 * DecodeStrategyFactory turns back into a strategy.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.SubBottom.Models;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.IO.SubBottom.ViewModels;

namespace ElleVo.IO.SubBottom
{
    internal static class DecodeStrategyFactory
    {
        public static DecodeStrategy Create(XElement config, IUniqueName parent)
        {
            // Only a Type of exactly "Bathy2000" builds a strategy, which then loads its latency
            // from the element. Any other value throws NotImplementedException, and a missing
            // Strategy element or Type attribute throws NullReferenceException.
            XElement element = config.Element("Strategy");
            if (element.Attribute("Type").Value == "Bathy2000")
            {
                var decodeStrategy = new Bathy2000DecodeStrategy(parent);
                decodeStrategy.FromXElement(element);
                return decodeStrategy;
            }

            throw new NotImplementedException();
        }
    }

    public class SubBottom : Device
    {
        private DecodeStrategy decodeStrategy;

        public SubBottom(Guid id) : base(id)
        {
            Name = "SubBottom Profiler";
            // The strategy is set before the IO strategy is built, so the GetFormat call below
            // already sees a Bathy2000 strategy and picks Bathy2000Log.
            DecodeStrategy = new Bathy2000DecodeStrategy(this);
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name,
                () => new SerialIOChannel(),
                io => CreateTransport(io), GetFormat());
        }
        public bool IsInBreakMode { get; set; }

        private StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            return new AsciiDataTransport(ioChannel.StreamResource, '\n');
        }
        
        // Set source strategy for recording
        private RawFileFormat GetFormat()
        {
            if (decodeStrategy is Bathy2000DecodeStrategy)
            {
                return RawFileFormat.Bathy2000Log;
            }

            return RawFileFormat.None;
        }
        
        // Change transport to match sentence type
        public void SwitchTransport()
        {
            if (IoStrategy != null)
            {
                // The transport is recreated before the recording format is reset, and the current
                // recording-enabled flag is kept.
                IoStrategy.RecreateDataTransport();
                IoStrategy.SetRawRecordingStrategy(GetFormat(), IoStrategy.IsRecordingEnabled, false);
            }
        }
        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            if (DecodeStrategy != null)
            {
                config.Add(DecodeStrategy.ToXElement("Strategy"));
            }

            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            if (config == null)
            {
                return;
            }

            // Replacing the strategy goes through the property, so the old one is detached and
            // disposed.
            DecodeStrategy = DecodeStrategyFactory.Create(config, this);
        }       

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                Decode(e.SysTime, e.Data);
            }
            catch
            {
                // Catches anything the inner Decode lets escape and records it against the UTC
                // equivalent of the receive time.
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Message not recognized");
            }
        }

        private void Decode(TimeSpan systemTime, byte[] data)
        {
            if (decodeStrategy != null)
            {
                try
                {
                    // The whole buffer is decoded as one sentence. The counters and
                    // LastDecodeSysTime change only when the strategy returns true; a thrown
                    // exception is recorded instead.
                    if (decodeStrategy.Decode(systemTime, data, 0, data.Length))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception ex)
                {
                    DecodeStatus.UpdateExceptions(Name + " - " + ex.Message);
                }
            }
            else
            {
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
        }

        //The DecodeStrategy (SubBottom here)
        public DecodeStrategy DecodeStrategy
        {
            get { return decodeStrategy; }
            set
            {
                // Assigning the current instance again does nothing, so ConfigureViewModel can
                // assign an edited strategy back without it being disposed.
                if (decodeStrategy != value)
                {
                    if (decodeStrategy != null)
                    {
                        // The old strategy's data source is removed from the tree before the
                        // strategy is disposed.
                        DataSource.RemoveChild(decodeStrategy.DataSource);
                        decodeStrategy.Dispose();
                    }

                    decodeStrategy = value;

                    if (decodeStrategy != null)
                    {
                        DataSource.AddChild(decodeStrategy.DataSource);
                        // When its configuration context is deactivated, a disposable context is
                        // disposed; any other context gets Caliburn.Micro's TryDeactivate with
                        // close set to true.
                        decodeStrategy.DataSource.DeactivateConfigurationContext = o => Deactivation(o);
                        SwitchTransport();
                    }
                }
            }
        }
        private void Deactivation(object o)
        {
            if (o is IDisposable)
            {
                (o as IDisposable).Dispose();
            }
            else
            {
                Caliburn.Micro.ScreenExtensions.TryDeactivate(o, true);
            }
        }       
        private static ResourceDictionary resources;
        public override ResourceDictionary Resources
        {
            get { return resources; }
        }
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }
}
