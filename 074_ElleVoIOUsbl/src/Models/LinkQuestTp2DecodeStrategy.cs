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
    // $TP2,134633.6,ABS,,,ABS,,010905,003,001,031,001,+015.8,+061.7,001,07,1

    // [<LinkQuestTp2DataSentence LocalName="TP2">
    //    [<Format>
    //        [<Event>
    //            <Property Name="MessageTime" xsi:type="TimeSpan">
    //                <Formatter Period="H" Precision="3" FixedWidth="false">hhmmss.fff</Formatter>
    //                <Remark>
    //                    Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.fff" FixedWidth="false" Fraction="0" Separator=":"
    //                    Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.ffff" FixedWidth="false" Fraction="0" Separator="null" Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.fff" FixedWidth="false" Fraction="0" Separator=":"
    //                </Remark>
    //            </Property>
    //            <Property Name="HeadingSource" xsi:type="Ident">
    //                <Formatter Base="str" MinLength="1" MaxLength="3" Upper="false" Lower="false">3s</Formatter>
    //                <Remark>Property Name="HeadingSource" Type="System.String" Formatter="3s" MinLength="1" MaxLength="3" Base="str"</Remark>
    //            </Property>
    //            <Property Name="HeadingMergedSource" xsi:type="Ident">
    //                <Formatter Base="str" MinLength="1" MaxLength="3" Upper="false" Lower="false">3s</Formatter>
    //                <Remark>Property Name="HeadingMergedSource" Type="System.String" Formatter="3s" MinLength="1" MaxLength="3" Base="str"</Remark>
    //            </Property>
    //            <Property Name="BeaconId" xsi:type="String">
    //                <Formatter MinLength="3" MaxLength="3">#</Formatter>
    //                <Remark>Property Name="BeaconId" Type="System.String" Formatter="#" Pad="0" MinLength="3" MaxLength="3"</Remark>
    //            </Property>
    //            <Property Name="BeaconId3" xsi:type="String" valueUom="" valueProcessing="" value="" isMandatory="">
    //                <Formatter MinLength="3" MaxLength="3">#</Formatter>
    //                <Remark></Remark>
    //            </Property>
    //            <Property Name="HeadingMerged" xsi:type="Ignore">
    //                <Formatter FixedWidth="true" PadChar="3">##0.00;-##0.00</Formatter>
    //                <Remark>Property Name="HeadingMerged" Type="ElleVo.Common.Units.Angle" Formatter="##0.00;-##0.00" FixedWidth="true" Pad="3"</Remark>
    //            </Property>
    //            <Property Name="Date" xsi:type="DateTime">
    //                <Formatter Range="2000-2099" Precision="0" Separator="false" DayMonthYear="false" PrefixZero="false">ddMMyy</Formatter>
    //                <Remark>Property Name="Date" Type="System.DateTime" Formatter="ddMMyy" Range="" Precision="0" Separator="" DayMonthYear="" PrefixZero=""</Remark>
    //            </Property>
    //            <Property Name="BeaconId2" xsi:type="String">
    //                <Formatter MinLength="3" MaxLength="3">#</Formatter>
    //                <Remark>Property Name="BeaconId2" Type="System.String" Formatter="#" Pad="0" MinLength="3" MaxLength="3"</Remark>
    //            </Property>
    //            <Property Name="Heading" xsi:type="Angle">
    //                <Formatter BaseUnit="rad" Quantity="Angle" Precision="3" FixedWidth="false">###.000;-###.000;000.000</Formatter>
    //                <Remark>Property Name="Heading" Type="ElleVo.Common.Units.Angle" Formatter="###.000;-###.000;000.000" FixedWidth="false" Precision="3"</Remark>
    //            </Property>
    //            <Property Name="BeaconId1" xsi:type="UInt32">
    //                <Formatter Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="true" Lower="false">#</Formatter>
    //                <Remark>Property Name="BeaconId1" Type="System.UInt32" DualFormatter="{0}" DualDefault="3D" Formatter="#" Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="true" Lower="false"</Remark>
    //            </Property>
    //            <Property Name="HorizontalRange" xsi:type="Length">
    //                <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="false">##0.0;-##0.0;00.0</Formatter>
    //                <Remark>Property Name="HorizontalRange" Type="ElleVo.Common.Units.Length" Unit="Meter" Formatter="##0.0;-##0.0;00.0" FixedWidth="false" NegativeSign="false" Precision="1"</Remark>
    //            </Property>
    //            <Property Name="Elevation" xsi:type="Angle">
    //                <Formatter BaseUnit="rad" Quantity="Angle" Precision="1" FixedWidth="false">##.0;-##.0;00.0</Formatter>
    //                <Remark>Property Name="Elevation" Type="ElleVo.Common.Units.Angle" Formatter="##.0;-##.0;00.0" FixedWidth="false" Precision="1"</Remark>
    //            </Property>
    //            <Property Name="Beam" xsi:type="UInt32">
    //                <Formatter Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="true" Lower="false">#</Formatter>
    //                <Remark>Property Name="Beam" Type="System.UInt32" Formatter="#" Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="true" Lower="false"</Remark>
    //            </Property>
    //            <Property Name="TrackDepth" xsi:type="Length">
    //                <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //                <Remark>Property Name="TrackDepth" Type="ElleVo.Common.Units.Length" Formatter="##0.0;-##0.0;00.0" FixedWidth="true" Precision="1"</Remark>
    //            </Property>
    //            <Property Name="SourceLevel" xsi:type="UInt32">
    //                <Formatter Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false">#</Formatter>
    //                <Remark>Property Name="SourceLevel" Type="System.UInt32" Formatter="#" Base="dec" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false"</Remark>
    //            </Property>
    //            <Separator>*</Separator>
    //            <Property Name="Checksum" xsi:type="UInt8">
    //                <Formatter Base="hex" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false">0x##</Formatter>
    //                <Remark>Property Name="Checksum" Type="System.Byte" Formatter="0x##" Base="hex" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false"</Remark>
    //            </Property>
    //            <Separator></Separator>
    //            <Remark>$TP2,134633.6,ABS,,,ABS,,010905,003,001,031,001,+015.8,+061.7,001,07,1*0D</Remark>
    //        </Event>
    //    </Format>
    //    <Remark>LinkQuest Tracker Output</Remark>
    //    </LinkQuestTp2DataSentence>
    // ]

    /// <summary>
    ///     A bearing - slant-range data source
    /// </summary>
    public class LinkQuestTp2DecodeStrategy : UsblDecodeStrategy, IUsblDeviceOffsets
    {
        #region Private Fields

        /// <summary>
        /// Sentence identifier matched against incoming $TP2 messages.
        /// </summary>
        private const string MessageIdentifier = "TP2";
        private const string ShipHeadingDataSourceName = "ShipHeadingObservation";
        private const string TargetBearingDataSourceName = "TargetBearingObservation";
        private const string TargetSlantRangeDataSourceName = "TargetSlantRangeObservation";

        /// <summary>
        /// Bearing and slant range are published as separate child sources besides the combined
        /// USBL output.
        /// </summary>
        private DataSource<AngleObservation> targetBearingDataSource;
        private DataSource<DistanceObservation> targetSlantRangeDataSource;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// The TP2 sentence gives bearing and range relative to the vessel, so this strategy uses
        /// device offsets instead of a projected CRS.
        /// </summary>
        public LinkQuestTp2DecodeStrategy(IUniqueName parent, IBeaconService beaconService)
            : base(parent, MessageIdentifier, typeof(LinkQuestTp2DataSentence), beaconService)
        {
            // TP2 carries a time of day, allowing message-time latency.
            SetMessageTimeDataAvailable(true);

            // Processed and raw USBL outputs are both created here, before the other children.
            UsblDataSource = UsblDataSource.Create(Id, "USBL");
            DataSource.AddChild(UsblDataSource);

            RawUsblDataSource = UsblDataSource.Create(Id, "USBL-RAW", raw: true);
            DataSource.AddChild(RawUsblDataSource);

            // Sigmas default to zero; they are not written to or read from XML by this class.
            SigmaShipHeading = Angle.FromDegrees(0);

            SigmaTargetBearing = Angle.FromDegrees(0);
            SigmaTargetSlantRange = Length.FromMetres(0);

            HeadingDataSource = DataSource.AddChild<HeadingObservation>(ShipHeadingDataSourceName);
            targetBearingDataSource = DataSource.AddChild<AngleObservation>(TargetBearingDataSourceName);
            targetSlantRangeDataSource = DataSource.AddChild<DistanceObservation>(TargetSlantRangeDataSourceName);
        }

        #endregion Public Constructors

        public Angle SigmaShipHeading { get; set; }
        public Angle SigmaTargetBearing { get; set; }

        public Length SigmaTargetSlantRange { get; set; }

        public override bool UsesOffsets => true;
        public override bool UsesProjectedCrs => false;
        /// <summary>
        /// Reports that positions come as Cartesian XY relative to the device.
        /// </summary>
        public bool HasCartesianXY => true;

        #region Override Methods

        /// <summary>
        /// Returns false on any exception, including one thrown while publishing.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            try
            {
                var dataSentence = new LinkQuestTp2DataSentence(systemTime, split)
                {
                    Latency = ConfiguredLatency,
                    Data = data
                };

                if (UseMessageTimeData)
                {
                    // Uses MessageTime only, unlike the LQF strategy which uses the full DateTime.
                    dataSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, dataSentence.MessageTime);
                }

                PublishObservations(systemTime, dataSentence);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base settings, so the sigma values are not persisted.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var xSerializer = base.ToXElement(name);
            return xSerializer;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        #endregion Override Methods

        #region Private Methods

        /// <summary>
        /// Bearing and slant range are published independently; an invalid one does not block the
        /// other.
        /// </summary>
        private void PublishObservations(TimeSpan systemTime, LinkQuestTp2DataSentence dataSentence)
        {
            // A null sentence publishes nothing.
            if (dataSentence == null)
                return;

            {
                // An invalid bearing skips only its own observation; USBL processing still runs.
                if (dataSentence.TargetBearing.IsValid)
                {
                    var targetBearingObservation = new AngleObservation(dataSentence.ActualSystemTime, dataSentence.TargetBearing);
                    Publish(targetBearingDataSource, targetBearingObservation);
                    dataSentence.Observations.Add(targetBearingObservation);
                }

                // An invalid slant range skips only its own observation.
                if (dataSentence.SlantRange.IsValid)
                {
                    var slantRangeObseration = new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.SlantRange);
                    Publish(targetSlantRangeDataSource, slantRangeObseration);
                    dataSentence.Observations.Add(slantRangeObseration);
                }

                // Runs for every non-null sentence whatever the validity of bearing and range.
                ProcessAdditionalData(dataSentence);
                ProcessUsblData(dataSentence);
            }
        }

        #endregion Private Methods
    }
}
