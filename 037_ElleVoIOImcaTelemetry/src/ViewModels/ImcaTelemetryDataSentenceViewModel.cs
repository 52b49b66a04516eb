/*
 * Presents one received IMCA telemetry sentence as read-only properties for a property-grid style
 * view, grouped by Category into time, position, bathymetry, line tracking, burial/tension,
 * acoustics and last-message sections. Update swaps in a newer sentence of the same kind, and
 * every property reads the current sentence through a typed cast on each access, so the view shows
 * whatever sentence was last assigned. Some values are formatted to strings here, while lengths,
 * angles and force are returned as unit types.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.ImcaTelemetry.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.ImcaTelemetry.ViewModels
{
    /// <summary>
    /// The class-level DisplayName and the per-property Category, DisplayName and Description
    /// attributes come from System.ComponentModel and set how the grid labels and groups each
    /// value.
    /// </summary>
    [DisplayName("IMCA Telemetry")]
    class ImcaTelemetryDataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The telemetry sentence is passed straight to the base view model, which the Update
        /// method below can later replace.
        /// </summary>
        public ImcaTelemetryDataSentenceViewModel(ImcaTelemetryDataSentence imcaTelemetry) : base(imcaTelemetry, null) { }

        public override void Update(NavViewCore.Observations.DataSentence dataSentence)
        {
            // Sentences of any other type are ignored, so the view keeps showing the last IMCA
            // telemetry sentence rather than clearing.
            if (dataSentence is ImcaTelemetryDataSentence imcaTelemetry) DataSentence = imcaTelemetry;
        }

        /// <summary>
        /// Hidden from the grid; Name returns the same fixed text as the class display name.
        /// </summary>
        [Browsable(false)]
        public override string Name => "IMCA Telemetry";

        /// <summary>
        /// Returns null when DataSentence is not an IMCA telemetry sentence, and every property
        /// below dereferences it, so they depend on the sentence always being of this type.
        /// </summary>
        private ImcaTelemetryDataSentence ImcaTelemetryDataSentence => DataSentence as ImcaTelemetryDataSentence;

        /// <summary>
        /// Formatted as hours, minutes, seconds and two fractional-second digits, with the
        /// separators escaped as literals in the custom format.
        /// </summary>
        [Category("Time"), DisplayName("Message Time"), Description("Time included in message")]
        public string ImcaMessageTime => ImcaTelemetryDataSentence.ImcaMessageTime.ToString(@"hh\:mm\:ss\.ff");

        /// <summary>
        /// The 2 is passed to ToAgeSecondsString, which builds the displayed text from the latency
        /// value.
        /// </summary>
        [Category("Time"), DisplayName("Latency Used"), Description("Latency entered or calculated")]
        public string ImcaLatencyUsed => ImcaTelemetryDataSentence.Latency.ToAgeSecondsString(2);

        [Category("Position"), DisplayName("Latitude")]
        public string Latitude => ImcaTelemetryDataSentence.Latitude.ToString();

        [Category("Position"), DisplayName("Longitude")]
        public string Longitude => ImcaTelemetryDataSentence.Longitude.ToString();
        
        /// <summary>
        /// Unit-typed values are handed to the grid as objects instead of strings.
        /// </summary>
        [Category("Position"), DisplayName("Std Dev"), Description("Vehicle position standard deviation")]
        public Length StandardDeviation => ImcaTelemetryDataSentence.PositionStdDev;

        [Category("Position"), DisplayName("Source"), Description("Vehicle position source")]
        public string PositionSource => ImcaTelemetryDataSentence.PositionSourceToString();

        [Category("Position"), DisplayName("Status"), Description("Vehicle position status")]
        public string PositionStatus => ImcaTelemetryDataSentence.PositionStatusToString();

        [Category("Position"), DisplayName("Height")]
        public Length Height => ImcaTelemetryDataSentence.Height;

        [Category("Position"), DisplayName("Heading"), Description("Vehicle heading")]
        public Angle Heading => ImcaTelemetryDataSentence.Heading;

        [Category("Position"), DisplayName("Pitch"), Description("Vehicle pitch")]
        public Angle Pitch => ImcaTelemetryDataSentence.Pitch;

        [Category("Position"), DisplayName("Roll"), Description("Vehicle roll")]
        public Angle Roll => ImcaTelemetryDataSentence.Roll;

        [Category("Bathymetry"), DisplayName("Depth"), Description("ROV depth")]
        public Length Depth => ImcaTelemetryDataSentence.Depth;

        [Category("Bathymetry"), DisplayName("Altitude"), Description("ROV altitude")]
        public Length Altitude => ImcaTelemetryDataSentence.Altitude;

        [Category("Line Tracking"), DisplayName("Line Name"), Description("Tracked line name")]
        public string LineName => ImcaTelemetryDataSentence.LineName;

        [Category("Line Tracking"), DisplayName("KP"), Description("Line tracking - KP")]
        public Length LineKp => ImcaTelemetryDataSentence.Kp;

        [Category("Line Tracking"), DisplayName("DCC"), Description("Line tracking - DCC")]
        public Length LineDcc => ImcaTelemetryDataSentence.Dcc;

        [Category("Burial/Tension"), DisplayName("Burial Depth"), Description("Burial depth")]
        public Length BurialDepth => ImcaTelemetryDataSentence.BurialDepth;
        
        [Category("Burial/Tension"), DisplayName("Tow Tension"), Description("Tow tension")]
        public Force TowTension => ImcaTelemetryDataSentence.TowTension;

        [Category("Acoustics"), DisplayName("ID"), Description("ID of acoustic transponder/beacon")]
        public string AcousticId => ImcaTelemetryDataSentence.AcousticBeaconId;

        [Category("Acoustics"), DisplayName("# Ranges"), Description("Number of acoustic ranges in solution")]
        public int AcousticNumRanges => ImcaTelemetryDataSentence.AcousticNumberOfRanges;

        [Category("Acoustics"), DisplayName("Std Dev"), Description("Acoustic solution standard deviation")]
        public Length AcousticStdDev => ImcaTelemetryDataSentence.AcousticStdDev;

        [Category("Acoustics"), DisplayName("RMS"), Description("Acoustic solution RMS")]
        public Length AcousticRms => ImcaTelemetryDataSentence.AcousticRms;

        /// <summary>
        /// A zero MessageTime is treated as no message received yet, so the field shows blank
        /// instead of 00:00:00.
        /// </summary>
        [Category("Last Message"), DisplayName("Rx Time"), Description("Time the last message was received")]
        public string RxdMessageTime => (ImcaTelemetryDataSentence.MessageTime.TotalSeconds == 0) ? "" : ImcaTelemetryDataSentence.MessageTime.ToString();

        [Category("Last Message"), DisplayName("Message"), Description("Received message")]
        public string RxdMessage => ImcaTelemetryDataSentence.Message;
        
        /// <summary>
        /// Uses the same zero-time test as Rx Time, so the purpose stays blank until a message has
        /// been received.
        /// </summary>
        [Category("Last Message"), DisplayName("Purpose"), Description("Reason for the message being sent")]
        public string RxdMessagePurpose => (ImcaTelemetryDataSentence.MessageTime != System.TimeSpan.FromSeconds(0)) ? ImcaTelemetryDataSentence.MessagePurposeToString() : "";
    }
}
