/*
 * Hosts the Simrad S90 as a device. A MEF-exported factory creates it, and the constructor wires a
 * serial channel to a newline-framed ASCII transport. Each received line is cleaned, split into
 * fields and passed to S90DecodeStrategy, whose data source stays attached as a child until the
 * device is unloaded. Settings round-trip as XML, with the decode settings nested under
 * DecodeConfig.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IO.Kongsberg.S90.ViewModels;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Kongsberg.S90.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(S90Device), "Simard 90")]
    public class StmFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new S90Device(id);
        }
    }

    internal class S90Device : Device
    {
        public S90Device(Guid id) : base(id)
        {
            Name = "Simrad S90";

            // The ASCII transport frames received bytes at each '\n', so each
            // HandleReceivedDeviceData call gets one line.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(),
                                        io => new AsciiDataTransport(io.StreamResource, '\n'), RawFileFormat.S90);

            ExpectedUpdateInterval = TimeSpan.FromSeconds(5);

            S90DecodeStrategy = new S90DecodeStrategy(this);

            DataSource.AddChild(S90DecodeStrategy.DataSource);
        }

        /// <summary>
        /// Writes a Version attribute, the update interval when one is set, and the decode settings
        /// as a DecodeConfig child.
        /// </summary>
        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));

            if (ExpectedUpdateInterval != null) config.Add(new XElement("ExpectedUpdateInterval", ExpectedUpdateInterval));

            config.Add(S90DecodeStrategy.ToXElement("DecodeConfig"));

            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            if (config == null)
                return;

            var e = config.Element("ExpectedUpdateInterval");
            // A missing element keeps the current interval. A missing DecodeConfig reaches
            // FromXElement as null, which leaves the decode settings unchanged.
            ExpectedUpdateInterval = e != null ? e.TryXmlToTimeSpan() : ExpectedUpdateInterval;

            S90DecodeStrategy.FromXElement(config.Element("DecodeConfig"));
        }

        public override ResourceDictionary Resources
        {
            get { return null; }
        }

        public S90DecodeStrategy S90DecodeStrategy { get; }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                var raw = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
                // Every "$," in the line becomes "$". A sentence starting "$,ABC" therefore gets
                // the same first field as one starting "$ABC".
                if (raw.StartsWith("$,"))
                    raw = raw.Replace("$,", "$");

                raw = raw.TrimEnd('\r', '\n');
                // Splitting on '*' as well puts any checksum in a field of its own after the data
                // fields.
                var spitStr = raw.Split(',', '*');
                if (spitStr.Length == 0)
                    return;

                // A line whose first field has fewer than four characters is dropped and not
                // counted.
                if (spitStr[0].Length < 4)
                    return;

                try
                {
                    var result = S90DecodeStrategy.Decode(e.SysTime, spitStr, e.Data);
                    if (result)
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception exp)
                {
                    // Decode exceptions are logged with the line's UTC time and the device name.
                    // Any other exception, such as one thrown while converting the bytes, is
                    // swallowed by the outer catch.
                    DecodeStatus.UpdateExceptions(ElleVo.Common.Time.TimeController.UtcFromSystem(e.SysTime), Name + " - " + exp.Message);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnUnloaded()
        {
            DataSource.RemoveChild(S90DecodeStrategy.DataSource);

            base.OnUnloaded();
        }
    }
}
