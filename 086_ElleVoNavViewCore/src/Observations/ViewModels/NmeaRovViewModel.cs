/*
 * Shows a $GPROV sentence in a property grid: heading, pitch and roll as Angle values, altitude
 * and depth as Length values, water temperature as a double, and telemetry state and comment as
 * strings. Six of the eight rows return typed values rather than preformatted strings, so their
 * text depends on how the grid converts those types. Update stores only NmeaRov sentences in the
 * base DataSentence, and the private accessor casts it back for every row.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// ViewModel for the $GPROV Observation Data Sentence
    /// </summary>
    [DisplayName("NMEA ROV")]
    class NmeaRovViewModel : NmeaDataSentenceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaRovViewModel"/> class.
        /// </summary>
        /// <param name="nmeaRov">The $GPROV Observation Data Sentence</param>
        public NmeaRovViewModel(NmeaRov nmeaRov)
            : base(nmeaRov)
        {
        }

        /// <summary>
        /// Updates the view model with observed values
        /// </summary>
        /// <param name="dataSentence">The data sentence.</param>
        public override void Update(DataSentence dataSentence)
        {
            // Other sentence types and null are ignored, leaving the previous ROV data in place.
            var obs = dataSentence as NmeaRov;
            if (obs != null)
            {
                this.DataSentence = obs;
            }
        }

        /// <summary>
        /// Gets the name of the Observation.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Browsable(false)]
        public override string Name
        {
            get { return "NMEA ROV"; }
        }

        private NmeaRov NmeaRov
        {
            get { return this.DataSentence as NmeaRov; }
        }

        [Category("Data")]
        [DisplayName("Heading")]
        [Description("Vehicle heading")]
        public Angle Heading
        {
            // Returns the sentence's Angle as it is; the grid, not this class, decides its text.
            get { return this.NmeaRov.Heading; }
        }

        [Category("Data")]
        [DisplayName("Pitch")]
        [Description("Vehicle pitch")]
        public Angle Pitch
        {
            get { return this.NmeaRov.Pitch; }
        }

        [Category("Data")]
        [DisplayName("Roll")]
        [Description("Vehicle roll")]
        public Angle Roll
        {
            get { return this.NmeaRov.Roll; }
        }

        [Category("Data")]
        [DisplayName("Altitude")]
        [Description("Vehicle altitude")]
        public Length Altitude
        {
            get { return this.NmeaRov.Altitude; }
        }

        [Category("Data")]
        [DisplayName("Depth")]
        [Description("Water depth")]
        public Length Depth
        {
            get { return this.NmeaRov.Depth; }
        }

        [Category("Data")]
        [DisplayName("Temperature")]
        [Description("Water temperature")]
        public double Temperature
        {
            // Temperature is a bare double with no unit type attached; only the Description names
            // it as water temperature.
            get { return this.NmeaRov.Temperature; }
        }

        [Category("Data")]
        [DisplayName("Telemetry State")]
        [Description("ROV telemetry state (1=On / 0=Off)")]
        public string TelemetryState
        {
            // The state is converted with ToString; the Description gives 1 for on and 0 for off.
            get { return this.NmeaRov.TelemetryState.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Comment")]
        [Description("Comment")]
        public string Comment
        {
            // Passes the sentence's comment through unchanged.
            get { return this.NmeaRov.Comment; }
        }
    }
}
