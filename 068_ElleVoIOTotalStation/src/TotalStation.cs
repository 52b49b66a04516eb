/*
 * Defines the total station device and its decode pipeline. Each received packet is decoded from
 * ASCII and stripped of trailing line endings. It is then split by the active decode strategy's
 * SplitChars and passed to that strategy, and accepted messages update the decode status. The
 * strategy is chosen and persisted through XML config, with one element name per strategy type.
 * Replacing the strategy detaches the old strategy's data source from the device and disposes it.
 * The file also defines the unit settings (TotalStationConfiguration) and the abstract strategy
 * base, which creates the observation and lever arm data sources and persists latency.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System.Windows;
using ElleVo.Common.View;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.TotalStation
{
    public class TotalStation : Device
    {
        /// <summary>
        /// Backing field; assign through DecodeStrategy so the device's data source children stay
        /// in step with the active strategy.
        /// </summary>
        private TotalStationDecodeStrategy decodeStrategy;
        /// <summary>
        /// Static, so one dictionary is shared by every TotalStation and is created on first access
        /// of Resources.
        /// </summary>
        private static ResourceDictionary resources;

        #region Construction and configuration
        public TotalStation(Guid id) : base(id)
        {
            Name = "Total Station";
            // The IO id is derived from the device id plus "IO". The name is passed as a lambda so
            // later renames are seen. The transport is given '\n' as its delimiter.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n'));
            // Default strategy, so a device that never loads config still decodes as a Trimble S6.
            DecodeStrategy = new TrimbleS6DecodeStrategy(this);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            // The element names written here ("TrimbleS6", "TopconGt505", "TopconES105", "Pems")
            // must match those read in ConfigFromXElement.
            if (DecodeStrategy != null)
            {
                if (DecodeStrategy is TrimbleS6DecodeStrategy)
                {
                    config.Add((DecodeStrategy as TrimbleS6DecodeStrategy).ToXElement(("TrimbleS6")));
                }
                if (DecodeStrategy is TopconGt505DecodeStrategy)
                {
                    config.Add((DecodeStrategy as TopconGt505DecodeStrategy).ToXElement(("TopconGt505")));
                }
                if (DecodeStrategy is TopconES105DecodeStrategy)
                {
                    config.Add((DecodeStrategy as TopconES105DecodeStrategy).ToXElement(("TopconES105")));
                }
                if (DecodeStrategy is LeverArmDecodeStrategy)
                {
                    config.Add((DecodeStrategy as LeverArmDecodeStrategy).ToXElement(("Pems")));
                }
            }


            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            // The elements are checked in this order, and each match replaces and disposes the
            // previous strategy. This includes the constructor's default. If several are present,
            // the last match wins; for example, a config holding both TrimbleS6 and Pems ends up
            // with LeverArmDecodeStrategy.
            XElement element = config.Element(("TrimbleS6"));
            if (element != null)
            {
                DecodeStrategy = new TrimbleS6DecodeStrategy(this);
                DecodeStrategy.FromXElement(element);
            }

            element = config.Element(("TopconGt505"));
            if (element != null)
            {
                DecodeStrategy = new TopconGt505DecodeStrategy(this);
                DecodeStrategy.FromXElement(element);
            }

            element = config.Element(("TopconES105"));
            if (element != null)
            {
                DecodeStrategy = new TopconES105DecodeStrategy(this);
                DecodeStrategy.FromXElement(element);
            }

            element = config.Element(("Pems"));
            if (element != null)
            {
                DecodeStrategy = new LeverArmDecodeStrategy(this);
                (DecodeStrategy as LeverArmDecodeStrategy).FromXElement(element);
            }


            // Restores the Trimble S6 default if the strategy was cleared to null and the config
            // named none.
            if (DecodeStrategy == null)
            {
                DecodeStrategy = new TrimbleS6DecodeStrategy(this);
            }
        }
        #endregion

        #region Real time data receipt and publication


        /// <summary>
        /// Handles each data packet/message receieved from the device before timestamping it
        /// </summary>
        /// <param name="e">Raw data received event arguments.</param>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            // Non-ASCII bytes cannot be represented here and become '?'.
            var message = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
            // For example, "A=1\r\n" becomes "A=1" before splitting; the raw bytes are still
            // passed on unchanged.
            message = message.TrimEnd('\r', '\n');
            Decode(e.SysTime, e.Data, message);
        }

        /// <summary>
        /// Exceptions thrown by the strategy are recorded in DecodeStatus and do not escape to the
        /// receive path. A false return from the strategy is neither counted nor reported as an
        /// error.
        /// </summary>
        private void Decode(TimeSpan systemTime, byte[] data, string message)
        {
            if (DecodeStrategy != null)
            {
                var split = message.Split(DecodeStrategy.SplitChars);
                try
                {
                    if (DecodeStrategy.Decode(systemTime, split, data))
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
                // With no strategy, every message is reported as an error.
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
        }
        #endregion

        #region Shut down


        public override void OnUnloaded()
        {
            // The strategy is disposed but left assigned, so its data source stays attached.
            base.OnUnloaded();
            if (DecodeStrategy != null)
            {
                DecodeStrategy.Dispose();
            }
        }


        #endregion

        public TotalStationDecodeStrategy DecodeStrategy
        {
            get { return decodeStrategy; }
            set
            {
                // Assigning the same instance does nothing, so the current strategy is never
                // disposed or added twice. Assigning null just detaches and disposes the old one.
                if (!ReferenceEquals(decodeStrategy, value)) // Property changing
                {
                    if (!ReferenceEquals(decodeStrategy, null)) // If old exists, remove 
                    {
                        DataSource.RemoveChild(decodeStrategy.DataSource);
                        decodeStrategy.Dispose();
                    }
                    decodeStrategy = value;
                    if (decodeStrategy != null)
                    {
                        DataSource.AddChild(decodeStrategy.DataSource);
                    }
                }
            }
        }

        public override ResourceDictionary Resources
        {
            get { return resources ?? (resources = new Views.Dictionary()); }
        }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }

    /// <summary>
    /// Angle and distance units used when decoding; the parameterless constructor defaults to
    /// decimal degrees and metres.
    /// </summary>
    public class TotalStationConfiguration
    {
        public TotalStationConfiguration()
        {
            AngleUoMCode = Common.Units.AngleUoMCode.DegreesDecimal;
            DistanceUnit = Common.Units.LengthUnit.Meter;
        }

        public TotalStationConfiguration(Common.Units.AngleUoMCode angleUom, Common.Units.LengthUnit lengthUnit)
        {
            AngleUoMCode = angleUom;
            DistanceUnit = lengthUnit;
        }

        public XElement ToXElement(XName name)
        {
            XElement element = new XElement(name, new XAttribute("Version", "1.0"));
            // The angle is written as its integer code, while the distance unit is written in the
            // enum's text form.
            element.Add(new XElement("AngleUoMCode", (int)AngleUoMCode));
            element.Add(new XElement("DistanceUnit", DistanceUnit));
            return element;
        }

        public void FromXElement(XElement xElement)
        {
            // A missing element casts to a null int? and keeps the current value.
            AngleUoMCode = (Common.Units.AngleUoMCode?)(int?)xElement.Element("AngleUoMCode") ?? AngleUoMCode;

            DistanceUnit = xElement.GetElementValue("DistanceUnit", DistanceUnit);

            // An integer DistanceUoMCode, if present, is applied after DistanceUnit and overrides
            // it.
            var distanceUoMCode = (int?)xElement.Element("DistanceUoMCode");
            if (distanceUoMCode.HasValue)
            {
                DistanceUnit = Common.Units.LengthUnits.ToLengthUnit((Common.Units.LengthUoMCode)distanceUoMCode.Value);
            }
        }

        public Common.Units.AngleUoMCode AngleUoMCode { get; set; }
        public Common.Units.LengthUnit DistanceUnit { get; set; }
    }

    /// <summary>
    /// Base for the instrument-specific decoders. Construction adds two child data sources, which
    /// subclasses publish to. TotalStationConfiguration is left null here; TrimbleS6DecodeStrategy
    /// sets it, and ConfigureS6ViewModel dereferences it.
    /// </summary>
    public abstract class TotalStationDecodeStrategy : DataSentenceStrategy, IAsciiSplitDecodeDataSentence
    {
        protected DataSource<TotalStationObservation> totalStationObsDataSource;
        protected DataSource<LeverArmObservation> leverArmDataSource;

        public abstract char[] SplitChars { get; }

        public TimeSpan Latency { get; internal set; }

        public TotalStationConfiguration TotalStationConfiguration { get; set; }

        public abstract bool Decode(TimeSpan systemTime, string[] split, byte[] data);

        protected TotalStationDecodeStrategy(IUniqueName parent, string category,
          Type dataSentenceType)
          : base(parent, category, dataSentenceType)
        {
            Latency = TimeSpan.Zero;
            TotalStationConfiguration = null;
            totalStationObsDataSource = DataSource.AddChild<TotalStationObservation>("TotalStationObservation", "Total Station Observation", null);
            leverArmDataSource = DataSource.AddChild<LeverArmObservation>("LeverArmObservation", "Lever Arm Observation", null);
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = new XElement(name, new XAttribute("Version", "1.0"));
            element.Add(new XElement("Latency", Latency));
            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            // The TimeSpan written by ToXElement as an XML duration is read back by this cast; a
            // missing element keeps the current latency.
            Latency = (TimeSpan?)xElement.Element("Latency") ?? Latency;
        }

        /// <summary>
        /// Nothing to release here; TotalStation still calls this when the strategy is replaced or
        /// the device unloads.
        /// </summary>
        public override void Dispose()
        {

        }
    }

}
