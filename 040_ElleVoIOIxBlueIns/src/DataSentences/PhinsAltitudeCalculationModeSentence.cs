namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.IO.IxBlueIns.Models;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Phins Altitude Calculation Mode Sentence.
    /// </summary>
    public class PhinsAltitudeCalculationModeSentence : AltitudeCalculationModeSentence, IEquatable<PhinsAltitudeCalculationModeSentence>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhinsAltitudeCalculationModeSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public PhinsAltitudeCalculationModeSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            // This performs no null or length check, so a short split array throws
            // IndexOutOfRangeException and a non-numeric field throws FormatException.
            this.AltitudeMode = GetMode(int.Parse(split[(int)MessageFields.Index]));
        }

        /// <summary>
        /// Builds a set message.
        /// </summary>
        /// <param name="altitudeMode">Altitude mode to set.</param>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string GetMessage(AltitudeMode altitudeMode)
        {
            // The index is the enum's raw value, so this mapping assumes None, GPS, Depth and
            // Hydro are numbered 0 to 3.
            string unchecksumMessage = $"$PIXSE,CONFIG,{Header},{GetIndex(altitudeMode)}*";

            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);

            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        /// <summary>
        /// Maps reply indices 0 to 3 to None, GPS, Depth and Hydro; any other index throws.
        /// </summary>
        protected static AltitudeMode GetMode(int index)
        {
            switch (index)
            {
                case 0:
                    return AltitudeMode.None;
                case 1:
                    return AltitudeMode.GPS;
                case 2:
                    return AltitudeMode.Depth;
                case 3:
                    return AltitudeMode.Hydro;
                default:
                    throw new ArgumentOutOfRangeException($"Index {index} not valid for selected product");
            }
        }

        private static int GetIndex(AltitudeMode mode)
        {
            // Unlike the other variants, this does not check that the mode is one this product
            // supports.
            return (int)mode;
        }

        public static async Task<PhinsAltitudeCalculationModeSentence?> SetAsync(IIxBlueRequester requester, AltitudeMode config, double timeout)
        {
            var sentence = (PhinsAltitudeCalculationModeSentence?)await requester.SendConfigMessageAndGetReplyAsync(
                               GetMessage(config),
                               AltitudeCalculationModeSentence.QueryMessage(),
                               Header,
                               timeout);
            // Throws when the reply is missing or the mode read back differs from the one
            // requested.
            if (sentence is null || config != sentence.AltitudeMode)
            {
                throw new InsCommandFailedException("Failed to set altitude mode");
            }

            return sentence;
        }

        public static async Task<PhinsAltitudeCalculationModeSentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null when no reply arrives within the timeout.
            return (PhinsAltitudeCalculationModeSentence?)await requester.RequestStateAndGetReplyAsync(AltitudeCalculationModeSentence.QueryMessage(), Header, timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(PhinsAltitudeCalculationModeSentence? other)
        {
            if (other is null)
            {
                return false;
            }

            // Equality compares only the altitude mode.
            return other.AltitudeMode == this.AltitudeMode;
        }
    }
}
