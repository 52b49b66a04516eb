/*
 * Implements the ULS500 specialization: it owns a data source named from the device id with one
 * LAS telegram child, hands out a pass-through transport, and turns each received chunk into a
 * LasTelegram published with a corrected timestamp. XML configuration reads and writes nothing
 * beyond an empty element. NotifyConfigurationChanged raises ConfigurationChanged on the UI
 * dispatcher without waiting for the handlers.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Las.Core;
using ElleVo.Common.Time;
using ElleVo.IO._peldeNo.Core;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO._peldeNo.ULS500
{
    class Uls500Laser : IUlsLaserSpecialization
    {
        private static TimeSpan DefaultMessageTimeout = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(2000);
        private UlsLaser ulsLaser;
        private readonly DataSource dataSource;
        private readonly DataSource<LasTelegramObservation> lasTelegramDataSource;
        private readonly TextItem textItem;

        public Uls500Laser(UlsLaser ulsLaser)
        {
            if (ulsLaser == null)
            {
                // The laser's Id is needed at once to name the data source below.
                throw new ArgumentNullException();
            }
            this.ulsLaser = ulsLaser;

            // UlsLaser nests this data source under its own.
            dataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(ulsLaser.Id, "ULS500"));
            // HandleStreamingTelegram publishes here, and waterfall panes observe this child.
            lasTelegramDataSource = dataSource.AddChild<LasTelegramObservation>("LASTelegram", "LAS Telegram");
        }

        public XElement ToXElement(XName name)
        {
            // Returns an element carrying only the given name, with no attributes or children.
            var element = new XElement(name);
            return element;
        }

        public void FromXElement()
        {
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Version { get; private set; }

        public DataSource DataSource => dataSource;
        public DataSource<LasTelegramObservation> LasTelegramDataSource => lasTelegramDataSource;
        public TextItem TextItem => textItem;

        public event EventHandler ConfigurationChanged;

        private void NotifyConfigurationChanged()
        {
            // Copying to a local means an unsubscribe between the null check and the call cannot
            // leave a null handler.
            var handler = ConfigurationChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() => handler(this, EventArgs.Empty));
            }
        }

        public StreamDataTransport CreateTransport(StreamResource streamResource)
        {
            return new LasStreamingDataTransport(streamResource);
        }

        public void HandleStreamingTelegram(RawDataReceivedEventArgs e)
        {
            // Parses the whole chunk as one telegram, relying on LasStreamingDataTransport passing
            // chunks through unsplit.
            var las = LasTelegram.Create(e.Data);
            // Offset is arrival time in UTC minus the telegram's first GPS time in UTC. For
            // example, arrival at UTC t+300 ms and first GPS time at t+50 ms give 250 ms, so the
            // observation is stamped 250 ms before e.SysTime, at the moment of measurement.
            var timeOffset = TimeController.UtcFromSystem(e.SysTime) - GpsTime.GpsToUtc(las.GetInitialGpsTime());
            lasTelegramDataSource.Publish(new LasTelegramObservation(e.SysTime-timeOffset, las));
        }

        /// <summary>
        /// Writes the raw telegram bytes to fileName, replacing any existing file; a null telegram
        /// is ignored and IO errors are only printed to the console.
        /// </summary>
        private static void SaveLasToFile(LasTelegram las, string fileName)
        {
            if (las == null)
                return;
            try
            {
                using (var writer = new BinaryWriter(File.Open(fileName, FileMode.Create)))
                {
                    writer.Write(las.RawTelegram);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void Cleanup()
        {
        }
    }
}
