using System;
using System.Xml.Linq;
using ElleVo.Acoustics;
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.Models
{
    // $NASCI,123259.831,097.056,04553.3725,N,0103730.6259,E,002527.3,0002808,097.056,02293,212,016,006,5,A*48<CR><LF>
    // --<XmlRemark>NASCI ASCII MESSAGE</XmlRemark>
    //  --<Format xsi:type="Event">
    //    --<Remark>Event:type=String value=$NASCI</Remark>
    //    <Separator>,</Separator>
    //    --<Property Name="MessageTime" xsi:type="TimeSpan">
    //      <Formatter Period="H" Precision="3" FixedWidth="false">hhmmss.fff</Formatter>
    //      --<Remark>
    //        Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.fff" FixedWidth="false" Fraction="0" Separator="false" Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.ffff" FixedWidth="false" Fraction="0" Separator="null" Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.fff" FixedWidth="false" Fraction="0" Separator="false"
    //      </Remark>
    //    </Property>
    //    --<Property Name="VesselHeading" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="3" FixedWidth="true">###.000;-###.000;000.000</Formatter>
    //      --<Remark>
    //        Property Name="VesselHeading" Type="ElleVo.Common.Units.Angle" Formatter="###.000;-###.000;000.000" FixedWidth="true" Precision="3"
    //      </Remark>
    //    </Property>
    //    --<Property Name="Latitude" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="7" FixedWidth="true">##0.0000000;-##0.0000000;000.0000000</Formatter>
    //      --<Remark>
    //        Property Name="Latitude" Type="ElleVo.Common.Units.Angle" Formatter="##0.0000000;-##0.0000000;000.0000000" FixedWidth="true" Precision="7"
    //      </Remark>
    //    </Property>
    //    --<Property Name="North" xsi:type="CardinalDirection">
    //      <Formatter>N</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="Longitude" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="7" FixedWidth="true">##0.0000000;-##0.0000000;000.0000000</Formatter>
    //      --<Remark>
    //        Property Name="Longitude" Type="ElleVo.Common.Units.Angle" Formatter="##0.0000000;-##0.0000000;000.0000000" FixedWidth="true" Precision="7"
    //      </Remark>
    //    </Property>
    //    --<Property Name="East" xsi:type="CardinalDirection">
    //      <Formatter>E</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="Speed" xsi:type="Speed">
    //      <Formatter BaseUnit="m/s" Quantity="Speed" Precision="1" Unit="nm/Hour" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark>
    //        Property Name="Speed" Type="ElleVo.Common.Units.Speed" Unit="nm/Hour" Formatter="##0.0;-##0.0;00.0" FixedWidth="true" Precision="1"
    //      </Remark>
    //    </Property>
    //    --<Property Name="TargetSlantRange" xsi:type="Length">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark>
    //        Property Name="TargetSlantRange" Type="ElleVo.Common.Units.Length" Unit="Meter" Formatter="##0.0;-##0.0;00.0" FixedWidth="true" NegativeSign="false" Fraction="1"
    //      </Remark>
    //    </Property>
    //    --<Property Name="TargetBearing" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="3" FixedWidth="true">###.000;-###.000;000.000</Formatter>
    //      --<Remark>
    //        Property Name="TargetBearing" Type="ElleVo.Common.Units.Angle" Formatter="###.000;-###.000;000.000" FixedWidth="true" Precision="3"
    //      </Remark>
    //    </Property>
    //    --<Property Name="TargetDepth" xsi:type="Length">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark>
    //        Property Name="TargetDepth" Type="ElleVo.Common.Units.Length" Unit="Meter" Formatter="##0.0;-##0.0;00.0" FixedWidth="true" NegativeSign="false" Fraction="1"
    //      </Remark>
    //    </Property>
    //    --<Property Name="VesselPitch" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="3" FixedWidth="true">###.000;-###.000;000.000</Formatter>
    //      --<Remark>
    //        Property Name="VesselPitch" Type="ElleVo.Common.Units.Angle" Formatter="###.000;-###.000;000.000" FixedWidth="true" Precision="3"
    //      </Remark>
    //    </Property>
    //    --<Property Name="VesselRoll" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="3" FixedWidth="true">###.000;-###.000;000.000</Formatter>
    //      --<Remark>
    //        Property Name="VesselRoll" Type="ElleVo.Common.Units.Angle" Formatter="###.000;-###.000;000.000" FixedWidth="true" Precision="3"
    //      </Remark>
    //    </Property>
    //    --<Property Name="RiserPitch" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="3" FixedWidth="true">##.000;-##.000;00.000</Formatter>
    //      --<Remark>
    //        Property Name="RiserPitch" Type="ElleVo.Common.Units.Angle" Formatter="##.000;-##.000;00.000" FixedWidth="true" Precision="3"
    //      </Remark>
    //    </Property>
    //    --<Property Name="RiserRoll" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="3" FixedWidth="true">##.000;-##.000;00.000</Formatter>
    //      --<Remark>
    //        Property Name="RiserRoll" Type="ElleVo.Common.Units.Angle" Formatter="##.000;-##.000;00.000" FixedWidth="true" Precision="3"
    //      </Remark>
    //    </Property>
    //    --<Property Name="Checksum" xsi:type="UInt8">
    //      <Formatter Base="hex" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false">0x##</Formatter>
    //      --<Remark>
    //        Property Name="Checksum" Type="System.Byte" Formatter="0x##" Base="hex" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false"
    //      </Remark>
    //    </Property>
    //    --<Property Name="FragmentCount" xsi:type="UInt">
    //      <Formatter Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false">#</Formatter>
    //      --<Remark>
    //        Property Name="FragmentCount" Type="System.UInt32" Formatter="#" Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false"
    //      </Remark>
    //    </Property>
    //    --<Property Name="FragmentIndex" xsi:type="UInt">
    //      <Formatter Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false">#</Formatter>
    //      --<Remark>
    //        Property Name="FragmentIndex" Type="System.UInt32" Formatter="#" Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false"
    //      </Remark>
    //    </Property>
    //    --<Property Name="FragmentChannel" xsi:type="Ident">
    //      <Formatter Base="str" MinLength="1" MaxLength="5" Upper="false" Lower="false">#</Formatter>
    //      --<Remark>
    //        Property Name="FragmentChannel" Type="System.String" Formatter="#" Base="str" MinLength="1" MaxLength="5"
    //      </Remark>
    //    </Property>
    //    --<Property Name="ReceiverStatus" xsi:type="Ident">
    //      <Formatter Base="str" MinLength="1" MaxLength="5" Upper="false" Lower="false">#</Formatter>
    //      --<Remark>
    //        Property Name="ReceiverStatus" Type="System.String" Formatter="#" Base="str" MinLength="1" MaxLength="5"
    //      </Remark>
    //    </Property>
    //    <Separator>
    //    </Separator>
    //  </Format>
    //</XmlRemark>

    public class NautronixAsciiDecodeStrategy : UsblDecodeStrategy, IUsblDeviceOffsets
    {
        #region Private Fields

        private DataSource<PitchRollObservation> riserPitchRollDataSource;

        #endregion Private Fields

        #region Override Methods

        /// <summary>
        /// Returns false on any exception raised while parsing or publishing.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            try
            {
                var dataSentence = new NautronixAsciiDataSentence(systemTime, split)
                {
                    Latency = ConfiguredLatency,
                    Data = data
                };

                if (UseMessageTimeData)
                {
                    dataSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, dataSentence.MessageTime);
                }

                // Tags the USBL data as metres-based accuracy before publishing.
                dataSentence.UsblData.UsblDataAccuracy = UsblAccuracy.Metres;
                PublishObservations(systemTime, dataSentence);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override XElement ToXElement(XName name)
        {
            var xSerializer = base.ToXElement(name);
            // Only UsblAccuracy is added to the base settings.
            xSerializer.Add(UsblAccuracy.ToXElement("UsblAccuracy"));
            return xSerializer;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
            // A missing UsblAccuracy element loads as Length.Empty, not as the 3 m constructor
            // default.
            UsblAccuracy = new Length(xElement.Element("UsblAccuracy"), Length.Empty);
        }

        #endregion Override Methods

        #region Public Constructors

        /// <summary>
        /// Nautronix sentences carry message time, vessel attitude and riser attitude.
        /// </summary>
        public NautronixAsciiDecodeStrategy(IUniqueName parent, IBeaconService beaconService) :
            base(parent, "Nautronix", typeof(NautronixAsciiDataSentence), beaconService)
        {
            SetMessageTimeDataAvailable(true);

            // Default USBL accuracy of 3 m until settings are loaded.
            UsblAccuracy = Length.FromMetres(3);

            UsblDataSource = UsblDataSource.Create(Id, "USBL");
            DataSource.AddChild(UsblDataSource);

            RawUsblDataSource = UsblDataSource.Create(Id, "USBL-RAW", raw: true);
            DataSource.AddChild(RawUsblDataSource);

            HeadingDataSource = DataSource.AddChild<HeadingObservation>("Vessel Heading");
            PitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Vessel Pitch-Roll");
            // Riser attitude gets its own child, separate from the vessel pitch-roll.
            riserPitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Riser Pitch-Roll");
        }

        #endregion Public Constructors

        public Length UsblAccuracy { get; set; }
        public override bool UsesOffsets => true;
        public override bool UsesProjectedCrs => false;

        #region Private Methods

        /// <summary>
        /// Riser pitch-roll is published only when both angles are valid; it is not added to the
        /// sentence observations.
        /// </summary>
        private void PublishObservations(TimeSpan systemTime, NautronixAsciiDataSentence dataSentence)
        {
            if (dataSentence == null)
                return;

            {
                if (dataSentence.RiserPitch.IsValid && dataSentence.RiserRoll.IsValid)
                {
                    var riserPitchRollObservation =
                        new PitchRollObservation(dataSentence.ActualSystemTime, dataSentence.RiserPitch,
                            dataSentence.RiserRoll);
                    Publish(riserPitchRollDataSource, riserPitchRollObservation);
                }

                // Runs for every non-null sentence, whether or not riser attitude was valid.
                ProcessAdditionalData(dataSentence);
                ProcessUsblData(dataSentence);
            }
        }

        #endregion Private Methods
    }
}
