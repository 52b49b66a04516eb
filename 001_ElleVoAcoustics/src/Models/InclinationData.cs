namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Units;

    /// <summary>
    /// Data received from a Inclination sensor.
    /// </summary>
    public class InclinationData : SensorData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InclinationData"/> class.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="address">The address.</param>
        public InclinationData(DateTime timestamp, Parameter parameter, string address)
            : base(timestamp, parameter, address)
        {
            foreach (var item in parameter.Field.Split(new[] { ';' }))
            {
                if (item.StartsWith("INC"))
                {
                    // The first character after "INC" is skipped when looking for the sign, so a
                    // signed roll is not split at its own sign.
                    var dataPortion = item.Substring(3);
                    // A '-' is looked for first, so when roll is positive and pitch is negative
                    // the split falls on the pitch's minus sign.
                    var rollPortion = dataPortion.Substring(1).IndexOf("-");
                    if (rollPortion < 0)
                    {
                        rollPortion = dataPortion.Substring(1).IndexOf("+");
                    }

                    // An index of 0 or less means no second sign was found, so the token is
                    // reported as a decode error instead of being parsed.
                    if (rollPortion > 0)
                    {
                        // One is added back because the search ran on a string shortened by one
                        // character. For example "-1.5+2.0" splits into "-1.5" and "+2.0".
                        var rollString = dataPortion.Substring(0, rollPortion + 1);
                        this.Roll = Angle.FromDegrees(double.Parse(rollString, CultureInfo.InvariantCulture));

                        var pitchString = dataPortion.Substring(rollPortion + 1);
                        this.Pitch = Angle.FromDegrees(double.Parse(pitchString, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        this.Error = SensorError.DecodeError;
                    }
                }
            }
        }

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
        /// Gets the measurement.
        /// </summary>
        /// <value>The measurement.</value>
        public override string Measurement
        {
            get
            {
                return string.Format("Pitch: {0} Roll: {1}", this.Pitch.ToString(), this.Roll.ToString());
            }
        }
    }
}
