namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Globalization;
    using System.Linq;
    using ElleVo.Common.Extensions;

    /// <summary>
    /// The message diagnostic information for a Ixmebex 6G transceiver.
    /// </summary>
    public class Diagnostics6G
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Diagnostics6G" /> class.
        /// </summary>
        /// <param name="timestamp">The time-stamp.</param>
        /// <param name="diagnostic">The composite diagnostic data.</param>
        public Diagnostics6G(DateTime timestamp, string diagnostic)
        {
            try
            {
                this.TimeStamp = timestamp;

                // The diagnostic string is: [XCX;XC15045,SNR3.9,DBV11,CRP4,IFL16107,FEC37,TEL76,DOP176]
                if (diagnostic != null && diagnostic.StartsWith("[") && diagnostic.EndsWith("]"))
                {
                    // The fields are split on commas. For the first one, XCX;XC15045, it starts
                    // with "XC", so it takes the XC branch, and only the text after the last ';'
                    // is parsed.
                    var values = diagnostic.Substring(1, diagnostic.Length - 2).Split(new[] { ',' });
                    foreach (var part in values)
                    {
                        if (part.StartsWith("XC"))
                        {
                            var subParts = part.Split(new[] { ';' });
                            this.CrossCorrelation = int.Parse(subParts.Last().Substring(2));
                        }
                        else if (part.StartsWith("SNR"))
                        {
                            var subParts = part.Split(new[] { ';' });
                            // SNR may carry a decimal fraction such as 3.9; it is rounded to an
                            // integer.
                            this.SignalToNoise = (int)Math.Round(double.Parse(subParts.First().Substring(3), CultureInfo.InvariantCulture));
                        }
                        else if (part.StartsWith("DBV"))
                        {
                            var subParts = part.Split(new[] { ';' });
                            this.Amplitude = int.Parse(subParts.First().Substring(3));
                        }
                        else if (part.StartsWith("CRP"))
                        {
                            var subParts = part.Split(new[] { ';' });
                            this.TelemetrySyncConfidence = int.Parse(subParts[0].Substring(3));
                        }
                        else if (part.StartsWith("IFL"))
                        {
                            var subParts = part.Split(new[] { ';' });
                            this.InterferenceLevel = int.Parse(subParts.First().Substring(3));
                        }
                        else if (part.StartsWith("FEC"))
                        {
                            var subParts = part.Split(new[] { ';' });
                            this.ForwardErrorCorrection = int.Parse(subParts.First().Substring(3));
                        }
                    }

                    // This is reached only when every field parsed, so DataReceived true means the
                    // values are complete. After a failure, the values parsed before it are kept.
                    this.DataReceived = true;
                }
            }
            catch
            {
                // Ignore in case of error.
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Diagnostics6G" /> received.
        /// </summary>
        /// <value>
        /// <c>true</c> if received; otherwise, <c>false</c>.
        /// </value>
        public bool DataReceived { get; set; }

        /// <summary>
        /// Gets or sets the time-stamp.
        /// </summary>
        /// <value>The time-stamp.</value>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the element.
        /// </summary>
        /// <value>The element.</value>
        public int Element { get; set; }

        /// <summary>
        /// Gets or sets the cross correlation.
        /// </summary>
        /// <value>The cross correlation.</value>
        public int CrossCorrelation { get; set; }

        /// <summary>
        /// Gets or sets the signal to noise.
        /// </summary>
        /// <value>The signal to noise.</value>
        public int SignalToNoise { get; set; }

        /// <summary>
        /// Gets or sets the amplitude.
        /// </summary>
        /// <value>The amplitude.</value>
        public int Amplitude { get; set; }

        /// <summary>
        /// Gets or sets the telemetry synchronize confidence.
        /// </summary>
        /// <value>The telemetry synchronize confidence.</value>
        public int TelemetrySyncConfidence { get; set; }

        /// <summary>
        /// Gets or sets the interference level.
        /// </summary>
        /// <value>The interference level.</value>
        public int InterferenceLevel { get; set; }

        /// <summary>
        /// Gets or sets the fec.
        /// </summary>
        /// <value>The fec.</value>
        public int ForwardErrorCorrection { get; set; }

        public override string ToString()
        {
            // Only three of the values are shown, and only when the whole string parsed.
            if (this.DataReceived)
                return $"CrossCorrelation {this.CrossCorrelation} SignalToNoise {this.SignalToNoise} Amplitude {this.Amplitude}";
            else
                return "No Diagnostic Data Received";
        }
    }
}
