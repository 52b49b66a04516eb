/*
 * Decodes PSIMSSB USBL sentences, sending accepted ones to USBL position processing and their
 * additional values to the matching beacon's sensor. Decode hands each sentence whose first field
 * ends in "SSB" to AddSsb, which pairs it with the SNS stored by AddSns when message time and id
 * match. A matched SNS supplies the latency and a transceiver filter. The SsbMessages flags choose
 * which SSB formats are processed and attach or detach the processed and raw USBL data sources on
 * DataSource. Flags and additional-info settings round-trip through XML.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.LocalizedResources;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.Models
{
    public class PsimSsbDecodeStrategy : UsblDecodeStrategy, IUsblDeviceOffsets
    {
        #region Nested Types

        /// <summary>
        /// Values are single bits so formats combine, e.g. SNS | CartesianNE = 5 enables SNS
        /// pairing and north/east Cartesian SSBs.
        /// </summary>
        [Flags]
        public enum SsbMessageTypes : ushort
        {
            None = 0,
            SNS  = 1 << 0,  // 1
            CartesianXY = 1 << 1,  // 2
            CartesianNE = 1 << 2,  // 4
            Polar = 1 << 3,  // 8
            UTM = 1 << 4,  // 16
            Radians = 1 << 5,  // 32
        }

        #endregion

        #region Fields

        /// <summary>
        /// Backing value of SsbMessages, read directly by AddSsb and ShouldProcessUsbl; assigning
        /// this field directly skips the data-source syncing done in the property setter.
        /// </summary>
        public SsbMessageTypes ssbMessages;

        /// <summary>
        /// One-slot store shared by AddSns (writer) and AddSsb (reader); nothing shown clears it,
        /// so an old SNS stays until replaced, and the time/id check in AddSsb keeps it from
        /// pairing with a later ping.
        /// </summary>
        private PsimSnsDataSentence psimSnsDataSentence;

        #endregion

        #region Constructor

        public PsimSsbDecodeStrategy(IUniqueName parent, IBeaconService beaconService) : base(parent, "PSIMSSB", typeof (PsimSsbDataSentence), beaconService)
        {
            // ssbMessages already defaults to None, so the setter sees no change and touches no
            // data sources; this matters because both USBL data sources are only created below.
            SsbMessages = SsbMessageTypes.None;
            SetMessageTimeDataAvailable(true);

            SsbAdditionalInfoConfig = new SsbAdditionalInfoConfig();

            // The SsbMessages setter attaches this processed source when any of CartesianXY,
            // CartesianNE or Polar is enabled.
            UsblDataSource = ElleVo.NavViewCore.Observations.UsblDataSource.Create(Id, "Usbl", false, "USBL");
            // The raw source is attached only while CartesianXY is enabled.
            RawUsblDataSource = ElleVo.NavViewCore.Observations.UsblDataSource.Create(Id, "USBL-RAW", true, "USBL-RAW (Calibration)");
        }

        #endregion

        #region XML

        /// <summary>
        /// Appends the flags and additional-info settings after the base elements, under the same
        /// names FromXElement reads back.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var e = base.ToXElement(name);
            e.Add(new XElement("SsbMessages", SsbMessages));
            e.Add(SsbAdditionalInfoConfig.ToXElement("SsbAdditionalInfoConfig"));
            return e;
        }

        /// <summary>
        /// A null element leaves the configuration as it is.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            if (xElement == null)
            {
                return;
            }

            // Any failure is only traced, so values loaded before the exception keep their new
            // values and the rest keep their old ones.
            try
            {
                base.FromXElement(xElement);
                // Goes through the property, so the data sources are re-synced to the loaded
                // flags.
                SsbMessages = xElement.GetElementValue<SsbMessageTypes>("SsbMessages");
                SsbAdditionalInfoConfig.FromXElement(xElement.Element("SsbAdditionalInfoConfig"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to load USBL device configuration: {0}", ex.Message));
            }

        }

        #endregion

        #region Private Methods

        private void SetSnsDataSentence(PsimSnsDataSentence item)
        {
            // Atomic swap, so a store and a read on the slot cannot interleave.
            Interlocked.Exchange(ref psimSnsDataSentence, item);
        }

        /// <summary>
        /// With null as both value and comparand, the exchange never changes the slot, so the call
        /// acts as an atomic read.
        /// </summary>
        private PsimSnsDataSentence GetSnsDataSentence()
        {
            // Returns the stored SNS and leaves it in the slot for later SSBs of the same ping.
            return Interlocked.CompareExchange(ref psimSnsDataSentence, null, null);
        }

        #endregion

        #region Properties

        public SsbMessageTypes SsbMessages
        {
            get { return ssbMessages; }
            set
            {
                // Setting the same value again does nothing, so repeated assignments never add or
                // remove children.
                if (value != ssbMessages)
                {
                    ssbMessages = value;

                    // No position format enabled, e.g. flags UTM only or SNS only, detaches the
                    // processed source.
                    if (!HasCartesianXY && !HasCartesianNE && !HasPolar)
                    {
                        if (UsblDataSource != null)
                        {
                            DataSource.RemoveChild(UsblDataSource);
                        }
                    }
                    else if (HasCartesianXY || HasCartesianNE || HasPolar)
                    {
                        // The Contains check keeps the same source from being added twice.
                        if (!DataSource.Children.Contains(UsblDataSource))
                        {
                            DataSource.AddChild(UsblDataSource);
                        }
                    }

                    // Going from CartesianXY to Polar keeps the processed source but detaches the
                    // raw one.
                    if (HasCartesianXY)
                    {
                        if (!DataSource.Children.Contains(RawUsblDataSource))
                        {
                            DataSource.AddChild(RawUsblDataSource);
                        }
                    }
                    else
                    {
                        if (RawUsblDataSource != null)
                        {
                            DataSource.RemoveChild(RawUsblDataSource);
                        }
                    }
                }
            }
        }

        public SsbAdditionalInfoConfig SsbAdditionalInfoConfig { get; set; }

        /// <summary>
        /// CartesianNE alone does not count as using offsets; only CartesianXY or Polar do.
        /// </summary>
        public override bool UsesOffsets => HasCartesianXY || HasPolar;

        public override bool UsesProjectedCrs
        {
            get { return HasUTM || HasRadians; }
        }

        public override string MessageTimeLatencyString
        {
            get { return HasSNS ? Strings.UseUsblSystemLatency : Strings.UseMessageTime; }
        }

        #endregion

        #region Flag properties

        public bool HasSNS
        {
            get { return SsbMessages.HasFlag(SsbMessageTypes.SNS); }
        }

        public bool HasCartesianXY
        {
            get { return SsbMessages.HasFlag(SsbMessageTypes.CartesianXY); }
        }

        public bool HasCartesianNE
        {
            get { return SsbMessages.HasFlag(SsbMessageTypes.CartesianNE); }
        }

        public bool HasPolar
        {
            get { return SsbMessages.HasFlag(SsbMessageTypes.Polar); }
        }

        public bool HasUTM
        {
            get { return SsbMessages.HasFlag(SsbMessageTypes.UTM); }
        }

        public bool HasRadians
        {
            get { return SsbMessages.HasFlag(SsbMessageTypes.Radians); }
        }

        /// <summary>
        /// Each setter assigns through SsbMessages so data sources resync; e.g. SetPolar(true) when
        /// only CartesianXY is set gives 2 | 8 = 10.
        /// </summary>
        public void SetSNS(bool value)
        {
            if (value)
            {
                SsbMessages |= SsbMessageTypes.SNS;
            }
            else
            {
                SsbMessages &= ~SsbMessageTypes.SNS;
            }
        }

        public void SetCartesianXY(bool value)
        {
            if (value)
            {
                SsbMessages |= SsbMessageTypes.CartesianXY;
            }
            else
            {
                SsbMessages &= ~SsbMessageTypes.CartesianXY;
            }
        }

        public void SetCartesianNE(bool value)
        {
            if (value)
            {
                SsbMessages |= SsbMessageTypes.CartesianNE;
            }
            else
            {
                SsbMessages &= ~SsbMessageTypes.CartesianNE;
            }
        }

        public void SetPolar(bool value)
        {
            if (value)
            {
                SsbMessages |= SsbMessageTypes.Polar;
            }
            else
            {
                SsbMessages &= ~SsbMessageTypes.Polar;
            }
        }

        public void SetUTM(bool value)
        {
            if (value)
            {
                SsbMessages |= SsbMessageTypes.UTM;
            }
            else
            {
                SsbMessages &= ~SsbMessageTypes.UTM;
            }
        }

        public void SetRadians(bool value)
        {
            if (value)
            {
                SsbMessages |= SsbMessageTypes.Radians;
            }
            else
            {
                SsbMessages &= ~SsbMessageTypes.Radians;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the first field is checked; split must hold at least one element. A sentence not
        /// ending in "SSB" returns false and is not consumed here.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            if (split[0].EndsWith("SSB"))
            {
                // ConfiguredLatency is the latency the sentence keeps unless AddSsb replaces it
                // below.
                var sentence = PsimSsbDataSentence.Create(systemTime, split, data, ConfiguredLatency);
                AddSsb(sentence);

                return true;
            }

            return false;
        }

        public void AddSsb(PsimSsbDataSentence psimSsbDataSentence)
        {
            if (psimSsbDataSentence == null)
            {
                return;
            }

            // Reading the SNS keeps the stored one, so every SSB with the same time and id pairs
            // with it.
            var psimSnsDataSentence = GetSnsDataSentence();
            // The SNS counts only if both its message time and its id equal the SSB's. Otherwise
            // it is ignored for this SSB.
            if (psimSnsDataSentence != null && (psimSnsDataSentence.MessageTime != psimSsbDataSentence.MessageTime || psimSnsDataSentence.Id != psimSsbDataSentence.Id))
            {
                psimSnsDataSentence = null;
            }

            // A matched SNS with SNS enabled gives its TimeAge as latency. With SNS disabled the
            // latency comes from system time versus message time. With SNS enabled but no match,
            // or message-time data off, the latency from Create stands.
            if (UseMessageTimeData && ssbMessages.HasFlag(SsbMessageTypes.SNS) && psimSnsDataSentence != null)
            {
                psimSsbDataSentence.Latency = psimSnsDataSentence.TimeAge;
            }
            else if (UseMessageTimeData && !ssbMessages.HasFlag(SsbMessageTypes.SNS))
            {
                psimSsbDataSentence.Latency = NmeaSentence.LatencyFromMessageTime(psimSsbDataSentence.SystemTime, psimSsbDataSentence.MessageTime);
            }

            // A SelectedTransceiver of 0 accepts all transceivers, and without a matched SNS no
            // filtering happens; a rejected sentence skips both position and additional-info
            // processing.
            if (psimSnsDataSentence != null && SelectedTransceiver != 0 && psimSnsDataSentence.Tranceiver != SelectedTransceiver)
            {
                return;
            }

            if (ShouldProcessUsbl(psimSsbDataSentence))
            {
                ProcessUsblData(psimSsbDataSentence);
            }

            // Runs even when ShouldProcessUsbl rejects the format, so additional values are
            // published regardless of the position flags.
            ProcessAdditionalInfo(psimSsbDataSentence);
        }

        /// <summary>
        /// The first matching type test decides; any other sentence type is never processed.
        /// Cartesian sentences pass if either Cartesian flag is set.
        /// </summary>
        private bool ShouldProcessUsbl(PsimSsbDataSentence sentence)
        {
            if (sentence is PsimSsbDataSentenceUtm)
            {
                return ssbMessages.HasFlag(SsbMessageTypes.UTM);
            }
            if (sentence is PsimSsbDataSentenceRadians)
            {
                return ssbMessages.HasFlag(SsbMessageTypes.Radians);
            }
            if (sentence is PsimSsbDataSentencePolar)
            {
                return ssbMessages.HasFlag(SsbMessageTypes.Polar);
            }
            if (sentence is PsimSsbDataSentenceCartesian)
            {
                return ssbMessages.HasFlag(SsbMessageTypes.CartesianNE) || ssbMessages.HasFlag(SsbMessageTypes.CartesianXY);
            }

            return false;
        }

        /// <summary>
        /// Needs a sensor for the sentence's beacon id that implements ISsbAdditionInfo; otherwise
        /// the values are dropped.
        /// </summary>
        private void ProcessAdditionalInfo(PsimSsbDataSentence psimSsbDataSentence)
        {
            if (psimSsbDataSentence == null || psimSsbDataSentence.AdditionalInfo == SsbAdditionalInfo.None)
            {
                return;
            }

            var sensor = BeaconService.FindUsblSensor(psimSsbDataSentence.Id) as ISsbAdditionInfo;
            if (sensor == null)
            {
                return;
            }

            switch (psimSsbDataSentence.AdditionalInfo)
            {
                case SsbAdditionalInfo.Compass:
                    sensor.PublishAdditionalCompassData(new HeadingObservation(psimSsbDataSentence.ActualSystemTime, Angle.FromDegrees(psimSsbDataSentence.FirstAdditionalValue)));
                    break;
                case SsbAdditionalInfo.Heading:
                    var heading = new HeadingObservation(psimSsbDataSentence.ActualSystemTime, Angle.FromDegrees(psimSsbDataSentence.FirstAdditionalValue));
                    sensor.PublishAdditionalHeadingData(heading);
                    // The third additional value is passed before the second, the reverse of field
                    // order.
                    var pitchRoll = new PitchRollObservation(psimSsbDataSentence.ActualSystemTime, Angle.FromDegrees(psimSsbDataSentence.ThirdAdditionalValue), Angle.FromDegrees(psimSsbDataSentence.SecondAdditionalValue));
                    sensor.PublishAdditionalPitchRollData(pitchRoll);
                    break;
                case SsbAdditionalInfo.Inclinometer:
                    // Raw axis values are scaled before use as degrees, e.g. 2.0 with an
                    // XScaleFactor of 0.5 gives 1 degree.
                    var firstAxisAngle = psimSsbDataSentence.FirstAdditionalValue*SsbAdditionalInfoConfig.XScaleFactor;
                    var secondAxisAngle = psimSsbDataSentence.SecondAdditionalValue*SsbAdditionalInfoConfig.YScaleFactor;
                    // When set, the first-axis angle is passed first; otherwise the two axes are
                    // swapped.
                    if (SsbAdditionalInfoConfig.InclinationAxisPitchRoll)
                    {
                        sensor.PublishAdditionalInclinationData(new PitchRollObservation(psimSsbDataSentence.ActualSystemTime, Angle.FromDegrees(firstAxisAngle), Angle.FromDegrees(secondAxisAngle)));
                    }
                    else
                    {
                        sensor.PublishAdditionalInclinationData(new PitchRollObservation(psimSsbDataSentence.ActualSystemTime, Angle.FromDegrees(secondAxisAngle), Angle.FromDegrees(firstAxisAngle)));
                    }
                    break;
                case SsbAdditionalInfo.Depth:
                    // Depth is negated into elevation, e.g. 12.5 gives -12.5 m.
                    var elevation = new ElevationObservation(psimSsbDataSentence.ActualSystemTime, Length.FromMetres(-psimSsbDataSentence.FirstAdditionalValue));
                    sensor.PublishAdditionalElevationData(elevation);
                    var temperature = new TemperatureObservation(psimSsbDataSentence.ActualSystemTime, Temperature.FromCelcius(psimSsbDataSentence.SecondAdditionalValue));
                    sensor.PublishAdditionalTemperatureData(temperature);
                    var pressure = new PressureObservation(psimSsbDataSentence.ActualSystemTime, Pressure.FromPascals(psimSsbDataSentence.ThirdAdditionalValue));
                    sensor.PublishAdditionalPressureData(pressure);
                    break;
                case SsbAdditionalInfo.Time:
                    // The first value is read as seconds.
                    sensor.PublishAdditionalTimeSpansData(new TimeSpanObservation(psimSsbDataSentence.ActualSystemTime, TimeSpan.FromSeconds(psimSsbDataSentence.FirstAdditionalValue)));
                    break;
                case SsbAdditionalInfo.Velocity:
                    // The second value is passed before the first into the two speed arguments,
                    // with ECEF as the reference frame.
                    sensor.PublishAdditionalVelocityHorizontalData(new VelocityHorizontalObservation(psimSsbDataSentence.ActualSystemTime, ReferenceFrame.ECEF, Speed.FromMetersPerSecond(psimSsbDataSentence.SecondAdditionalValue), Speed.FromMetersPerSecond(psimSsbDataSentence.FirstAdditionalValue)));
                    break;
            }

        }

        /// <summary>
        /// Null sentences and those flagged IsAnLbpSns are ignored and leave the stored SNS in
        /// place; any other replaces it.
        /// </summary>
        public void AddSns(PsimSnsDataSentence PsimSnsDataSentence)
        {
            if (PsimSnsDataSentence == null || PsimSnsDataSentence.IsAnLbpSns)
            {
                return;
            }

            SetSnsDataSentence(PsimSnsDataSentence);
        }

        #endregion
    }
}
