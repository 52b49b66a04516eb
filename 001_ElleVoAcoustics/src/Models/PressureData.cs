namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Units;

    /// <summary>
    /// Data received from a Pressure sensor.
    /// </summary>
    public class PressureData : SensorData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PressureData"/> class.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="address">The address.</param>
        public PressureData(DateTime timestamp, Parameter parameter, string address)
            : base(timestamp, parameter, address)
        {
            foreach (var item in parameter.Field.Split(new[] { ';' }))
            {
                if (item.StartsWith("PR"))
                {
                    // The value after "PR" is read as a plain number and stored in the millibar
                    // pressure unit.
                    this.Pressure = new Pressure(double.Parse(item.Substring(2), CultureInfo.InvariantCulture), PressureUnit.MBAR);
                }
            }
        }

        /// <summary>
        /// Gets or sets the pressure.
        /// </summary>
        /// <value>The pressure.</value>
        public Pressure Pressure { get; set; }

        /// <summary>
        /// Gets the measurement.
        /// </summary>
        /// <value>The measurement.</value>
        public override string Measurement
        {
            get
            {
                // This throws if no PR token was present and Pressure is still null.
                return this.Pressure.ToString();
            }
        }
    }
}
