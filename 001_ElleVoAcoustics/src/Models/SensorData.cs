namespace ElleVo.Acoustics.Models
{
    using System;

    /// <summary>
    /// The base for sensor data received from a sensor.
    /// </summary>
    public class SensorData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SensorData"/> class.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="address">The address.</param>
        public SensorData(DateTime timestamp, Parameter parameter, string address)
        {
            // Any failure to parse AG or ER marks the data as a decode error instead of throwing;
            // Age may already be set by then.
            try
            {
                this.Time = timestamp;
                this.Address = address;
                // This base constructor runs before the derived parsers, which may set Error again
                // afterwards.
                foreach (var item in parameter.Field.Split(new[] { ';' }))
                {
                    if (item.StartsWith("AG"))
                    {
                        this.Age = TimeSpan.FromSeconds(double.Parse(item.Substring(2), System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if (item.StartsWith("ER"))
                    {
                        // The text after "ER" must be the name or number of a SensorError member;
                        // anything else goes to the catch.
                        this.Error = (SensorError)Enum.Parse(typeof(SensorError), item.Substring(2));
                    }
                }
            }
            catch
            {
                this.Error = SensorError.DecodeError;
            }
        }

        /// <summary>
        /// Gets or sets the parent element.
        /// </summary>
        /// <value>The parent element.</value>
        public Guid AtElementId { get; set; }

        /// <summary>
        /// Gets or sets the element at name.
        /// </summary>
        /// <value>The element at name.</value>
        public string AtName { get; set; }

        /// <summary>
        /// Gets the time.
        /// </summary>
        /// <value>The time.</value>
        public DateTime Time { get; private set; }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>The error.</value>
        public SensorError Error { get; protected set; }

        /// <summary>
        /// Gets the age.
        /// </summary>
        /// <value>The age.</value>
        public TimeSpan Age { get; private set; }
     
        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>The address.</value>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the measurement.
        /// </summary>
        /// <value>The measurement.</value>
        public virtual string Measurement
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public virtual string Status
        {
            get
            {
                // No error gives an empty status, so the status can be shown only when there is a
                // fault.
                if (this.Error == SensorError.None)
                {
                    return string.Empty;
                }

                return this.Error.ToString();
            }
        }
    }
}
