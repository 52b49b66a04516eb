using System;
using System.Xml.Linq;
using ElleVo.Acoustics;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.Models
{
    // $LQFRA,134646.9,010905,3232.8510090,-079-51.2034856,70.3,070.5,-0.71,
    // -0.14,0.65,190052,108.6,001.0,001.7,4.0,2.8,2.0,4.5,6.3,4.4,118.4,3231.4357950,-079-51.3374771,7.9,73.399,042.7,291.3*2B
    //--<LinkQuestLqfDataSentence>
    //  --<Remark>LinkQuest Tracker Output</Remark>
    //  --<Format xsi:type="Event">
    //    --<Remark>Event:type=String value=$LQFRA</Remark>
    //    <Separator>,</Separator>
    //    --<Property Name="MessageTime" xsi:type="TimeSpan">
    //      <Formatter Period="H" Precision="3" FixedWidth="false">hhmmss.fff</Formatter>
    //      --<Remark>
    //        Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.fff" FixedWidth="false" Fraction="0" Separator=":"
    //        Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.ffff" FixedWidth="false" Fraction="0" Separator="null"
    //        Property Name="MessageTime" Type="System.TimeSpan" Formatter="hhmmss.fff" FixedWidth="false" Fraction="0" Separator=":"
    //      </Remark>
    //    </Property>
    //    --<Property Name="Date" xsi:type="DateTime">
    //      <Formatter Range="2000-2099" Precision="0" Separator="false" DayMonthYear="false" PrefixZero="false">ddMMyy</Formatter>
    //      --<Remark>Property Name="Date" Type="System.DateTime" Formatter="ddMMyy" Range="" Precision="0" Separator="" DayMonthYear="" PrefixZero=""	</Remark>
    //    </Property>
    //    --<Property Name="Northing" xsi:type="Length">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="7" FixedWidth="false">###0.0#######</Formatter>
    //      --<Remark>Property Name="Northing" Type="ElleVo.Common.Units.Length" Unit="Meter" Formatter="###0.0#######" FixedWidth="false" NegativeSign="false" Fraction="-7"</Remark>
    //    </Property>
    //    --<Property Name="Easting" xsi:type="Length">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="7" FixedWidth="false">###0.0#######</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="ShipLatitude" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="9" FixedWidth="false">###0.0000#######</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="ShipLongitude" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="9" FixedWidth="false">###0.0000#######</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="ShipDepth" xsi:type="Length">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="ShipHeading" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="0" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="ShipCOG" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="0" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="ShipRoll" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="2" FixedWidth="false">##.00;-##.00;00.00</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="ShipPitch" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="2" FixedWidth="false">##.00;-##.00;00.00</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="ShipHeave" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="2" FixedWidth="false">##.00;-##.00;00.00</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="Speed" xsi:type="Speed">
    //      <Formatter BaseUnit="m/s" Quantity="Speed" Precision="2" FixedWidth="false">##.00;-##.00;00.00</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="IsValid" xsi:type="Boolean">
    //      <Formatter TrueValue="1" FalseValue="0">0;1</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="TargetLatitude" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="9" FixedWidth="false">###0.0000#######</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="TargetLongitude" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="9" FixedWidth="false">###0.0000#######</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="TargetDepth" xsi:type="Length">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="TargetBearing" xsi:type="Angle">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="3" FixedWidth="false">###.000;-###.000;000.000</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="TargetSlantRange" xsi:type="Length">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="false">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="TargetHorizontalRange" xsi:type="Length">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    <Property Name="TargetDepth2Dot5D" xsi:type="Length" unitDbName="" id="" desc="" processing="">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    <Property Name="SigmaShipLat" xsi:type="Length" unitDbName="" id="" desc="" processing="">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    <Property Name="SigmaShipLon" xsi:type="Length" unitDbName="" id="" desc="" processing="">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    <Property Name="SigmaShipHeading" xsi:type="Angle" unitDbName="" id="" desc="" processing="">
    //      <Formatter BaseUnit="rad" Quantity="Angle" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    <Property Name="SigmaTargetLat" xsi:type="Length" unitDbName="" id="" desc="" processing="">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    <Property Name="SigmaTargetLon" xsi:type="Length" unitDbName="" id="" desc="" processing="">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    <Property Name="SigmaTargetDepth" xsi:type="Length" unitDbName="" id="" desc="" processing="">
    //      <Formatter BaseUnit="m" Quantity="Length" Precision="1" FixedWidth="true">##0.0;-##0.0;00.0</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Property Name="Frequency" xsi:type="Frequency">
    //      <Formatter BaseUnit="Hz" Quantity="Frequency" Precision="4" FixedWidth="false">Hz###.0#######</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    --<Separator>*</Separator>
    //    --<Property Name="Checksum" xsi:type="UInt8">
    //      <Formatter Base="hex" NoPrefix="true" NoLeadingZeros="false" Signed="false" FixedWidth="false" Lower="false">0x##</Formatter>
    //      --<Remark></Remark>
    //    </Property>
    //    <Separator>
    //    </Separator>
    //  </Format>
    //</LinkQuestLqfDataSentence>

    public class LinkQuestLqfDecodeStrategy : UsblDecodeStrategy
    {
        #region Private Fields

        /// <summary>
        /// The sentence type this strategy matches; the full talker form seen on the wire is
        /// $LQFRA.
        /// </summary>
        private const string MessageIdentifier = "LQF";

        /// <summary>
        /// Child data source names are part of the published tree and of saved layouts, so renaming
        /// them changes what downstream consumers subscribe to.
        /// </summary>
        private const string InputShipPositionDataSourceName = "InputShipPositionObservation";
        private const string WorkingShipPositionDataSourceName = "WorkingShipPositionObservation";
        private const string ShipHeadingDataSourceName = "ShipHeadingObservation";

        /// <summary>
        /// Receives the ship position exactly as decoded from the sentence, before any CRS
        /// conversion.
        /// </summary>
        private DataSource<Geographic2DObservation> inputShipPositionDataSource;

        /// <summary>
        /// Receives the ship position after conversion by ProjectedCrs.ToWorking; only filled when
        /// that conversion yields a valid result.
        /// </summary>
        private DataSource<Geographic2DObservation> workingShipPositionDataSource;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Registers the input, working and heading children in the constructor so they exist
        /// before the first Decode call publishes to them.
        /// </summary>
        public LinkQuestLqfDecodeStrategy(IUniqueName parent, IBeaconService beaconService)
            : base(parent, MessageIdentifier, typeof(LinkQuestLqfDataSentence), beaconService)
        {
            // The LQF sentence carries its own time and date, so message-time latency can be
            // offered as an option.
            SetMessageTimeDataAvailable(true);

            // All sigmas start at zero so a strategy that has never been loaded from XML still
            // publishes observations with a defined accuracy.
            SigmaShipLat = Length.FromMetres(0);
            SigmaShipLon = Length.FromMetres(0);
            SigmaShipHeading = Angle.FromDegrees(0);

            SigmaTargetLat = Length.FromMetres(0);
            SigmaTargetLon = Length.FromMetres(0);
            SigmaTargetDepth = Length.FromMetres(0);

            // Order of AddChild calls fixes the order of children under DataSource.
            inputShipPositionDataSource = DataSource.AddChild<Geographic2DObservation>(InputShipPositionDataSourceName);
            workingShipPositionDataSource = DataSource.AddChild<Geographic2DObservation>(WorkingShipPositionDataSourceName);
            HeadingDataSource = DataSource.AddChild<HeadingObservation>(ShipHeadingDataSourceName);
        }
        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// One-sigma accuracies attached to published observations; they are configuration, not
        /// values read from the sentence.
        /// </summary>
        public Length SigmaShipLat { get; set; }
        public Length SigmaShipLon { get; set; }
        public Angle SigmaShipHeading { get; set; }
        public Length SigmaTargetLat { get; set; }
        public Length SigmaTargetLon { get; set; }
        public Length SigmaTargetDepth { get; set; }

        /// <summary>
        /// Positions arrive already geographic, so no device offsets are applied, but a projected
        /// CRS is needed to build the working position.
        /// </summary>
        public override bool UsesOffsets => false;
        public override bool UsesProjectedCrs => true;

        #endregion Public Properties

        #region Override Methods

        /// <summary>
        /// Returns true when the sentence was parsed and published, false on any exception; the
        /// caller only sees the flag, not the error.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            try
            {
                // Latency starts as the configured value and is replaced below only when message
                // time is in use.
                var dataSentence = new LinkQuestLqfDataSentence(systemTime, split)
                {
                    Latency = ConfiguredLatency,
                    Data = data
                };

                // LQF uses the combined DateTime (time plus ddMMyy date) rather than MessageTime
                // alone, so latency is correct across midnight.
                if (UseMessageTimeData)
                {
                    dataSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, dataSentence.DateTime);
                }

                // Publishing happens inside the try, so an exception from a downstream subscriber
                // is also reported as a decode failure.
                PublishObservations(systemTime, dataSentence);
                return true;
            }
            catch
            {
                // Every exception is swallowed here; a malformed field and a publishing error look
                // the same to the caller.
                return false;
            }
        }

        /// <summary>
        /// Writes the six sigma values after the base settings; element names must match those read
        /// back in FromXElement.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var xSerializer = base.ToXElement(name);
            xSerializer.Add(SigmaShipLat.ToXElement("SigmaShipLat"));
            xSerializer.Add(SigmaShipLon.ToXElement("SigmaShipLon"));
            xSerializer.Add(SigmaShipHeading.ToXElement("SigmaShipHeading"));
            xSerializer.Add(SigmaTargetLat.ToXElement("SigmaTargetLat"));
            xSerializer.Add(SigmaTargetLon.ToXElement("SigmaTargetLon"));
            xSerializer.Add(SigmaTargetDepth.ToXElement("SigmaTargetDepth"));
            return xSerializer;
        }

        /// <summary>
        /// Each sigma falls back to zero when its element is absent, so settings saved before a
        /// sigma existed still load.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
            // Length.FromDistance(0) here and Length.FromMetres(0) in the constructor both give a
            // zero default.
            SigmaShipLat = xElement.Element("SigmaShipLat") != null ? new Length(xElement.Element("SigmaShipLat")) : Length.FromDistance(0);
            SigmaShipLon = xElement.Element("SigmaShipLon") != null ? new Length(xElement.Element("SigmaShipLon")) : Length.FromDistance(0);
            SigmaShipHeading = xElement.Element("SigmaShipHeading") != null ? new Angle(xElement.Element("SigmaShipHeading")) : Angle.FromDegrees(0);
            SigmaTargetLat = xElement.Element("SigmaTargetLat") != null ? new Length(xElement.Element("SigmaTargetLat")) : Length.FromDistance(0);
            SigmaTargetLon = xElement.Element("SigmaTargetLon") != null ? new Length(xElement.Element("SigmaTargetLon")) : Length.FromDistance(0);
            SigmaTargetDepth = xElement.Element("SigmaTargetDepth") != null ? new Length(xElement.Element("SigmaTargetDepth")) : Length.FromDistance(0);
        }

        #endregion Override Methods

        #region Private Methods

        /// <summary>
        /// Ship position is published before the additional and USBL data, so subscribers see the
        /// vessel fix for this time first.
        /// </summary>
        private void PublishObservations(TimeSpan systemTime, LinkQuestLqfDataSentence dataSentence)
        {
            // A null sentence publishes nothing at all.
            if (dataSentence == null)
                return;

            {
                // An invalid ship position skips both position outputs but still lets the
                // additional and USBL data through.
                if (dataSentence.ShipGeographic2D.IsValid)
                {
                    // Time-stamped with ActualSystemTime, the system time corrected by the
                    // sentence latency.
                    var inputGeo = new Geographic2DObservation(dataSentence.ActualSystemTime, dataSentence.ShipGeographic2D, SigmaShipLat, SigmaShipLon);
                    Publish(inputShipPositionDataSource, inputGeo);
                    // Published observations are also recorded on the sentence so later processing
                    // of the same sentence can see them.
                    dataSentence.Observations.Add(inputGeo);

                    // The same geographic position converted by the configured projected CRS.
                    var outputGeo = ProjectedCrs.ToWorking(dataSentence.ShipGeographic2D);
                    // A failed conversion returns from the whole method, so ProcessAdditionalData
                    // and ProcessUsblData are also skipped for this sentence.
                    if (!outputGeo.IsValid)
                        return;

                    // Reuses the ship lat/lon sigmas for the converted position.
                    var workingShipGeographic2dObservation = new Geographic2DObservation(dataSentence.ActualSystemTime, outputGeo, SigmaShipLat, SigmaShipLon);
                    Publish(workingShipPositionDataSource, workingShipGeographic2dObservation);
                    dataSentence.Observations.Add(workingShipGeographic2dObservation);
                }

                // Runs after the position outputs; when the working conversion fails this point is
                // never reached.
                ProcessAdditionalData(dataSentence);
                ProcessUsblData(dataSentence);
            }
        }

        #endregion Private Methods
    }
}
