namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Units;

    /// <summary>
    /// Data received from a HRP sensor.
    /// </summary>
    public class HeadingRollPitchData : SensorData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeadingRollPitchData"/> class.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="address">The address.</param>
        public HeadingRollPitchData(DateTime timestamp, Parameter parameter, string address)
            : base(timestamp, parameter, address)
        {
            // Settled is the default; only an UNSETTLED token in the same reply clears it.
            IsSettled = true;
            // The field holds semicolon-separated tokens; tokens that are not recognised are
            // skipped.
            foreach (var item in parameter.Field.Split(new[] { ';' }))
            {
                if (item.StartsWith("HRP"))
                {
                    var dataPortion = item.Substring(3);
                    // The search starts at index 1 so that a leading sign on the heading is not
                    // taken as the start of roll.
                    var headingPortion = dataPortion.IndexOfAny(new[] { '+', '-' }, 1);
                    // The last sign starts pitch, so roll and pitch must each carry an explicit
                    // sign. For example "HRP123.4+1.2-0.5" gives heading 123.4, roll +1.2 and
                    // pitch -0.5.
                    var rollPortion = dataPortion.LastIndexOfAny(new[] { '+', '-' });

                    // With no sign after the heading, IndexOfAny returns -1 and Substring throws;
                    // the exception is not caught in this constructor.
                    var headingString = dataPortion.Substring(0, headingPortion);
                    this.Heading = Angle.FromDegrees(double.Parse(headingString, CultureInfo.InvariantCulture));

                    var rollString = dataPortion.Substring(headingPortion, rollPortion - headingPortion);
                    this.Roll = Angle.FromDegrees(double.Parse(rollString, CultureInfo.InvariantCulture));

                    var pitchString = dataPortion.Substring(rollPortion);
                    this.Pitch = Angle.FromDegrees(double.Parse(pitchString, CultureInfo.InvariantCulture));
                }
                
                if (item.StartsWith("UNSETTLED"))
                {
                    this.IsSettled = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the heading.
        /// </summary>
        /// <value>The heading.</value>
        public Angle Heading { get; set; }

        /// <summary>
        /// Gets or sets the roll.
        /// </summary>
        /// <value>The roll.</value>
        public Angle Roll { get; set; }

        /// <summary>
        /// Gets or sets the pitch.
        /// </summary>
        /// <value>The pitch.</value>
        public Angle Pitch { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is settled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is settled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSettled { get; set; }

        /// <summary>
        /// Gets the measurement.
        /// </summary>
        /// <value>The measurement.</value>
        public override string Measurement
        {
            get
            {
                // The order here is heading, pitch, roll, not the order used in the reply.
                return string.Format(
                    "Heading: {0} Pitch: {1} Roll: {2} {3}",
                    this.Heading.ToString(),
                    this.Pitch.ToString(),
                    this.Roll.ToString(),
                    this.IsSettled ? "Settled" : "Unsettled");
            }
        }
    }
}
