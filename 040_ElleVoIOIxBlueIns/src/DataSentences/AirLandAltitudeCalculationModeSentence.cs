namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.IO.IxBlueIns.Models;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// AirLand Altitude Calculation Mode Sentence.
    /// </summary>
    public class AirLandAltitudeCalculationModeSentence : AltitudeCalculationModeSentence, IEquatable<AirLandAltitudeCalculationModeSentence>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AirLandAltitudeCalculationModeSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public AirLandAltitudeCalculationModeSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            // This performs no null or length check, so a short array or a non-numeric field
            // throws from the indexing or from int.Parse.
            this.AltitudeMode = GetMode(int.Parse(split[(int)MessageFields.Index]));
        }

        /// <summary>
        /// Builds a set message.
        /// </summary>
        /// <param name="altitudeMode">Altitude mode to set.</param>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string GetMessage(AltitudeMode altitudeMode)
        {
            string unchecksumMessage = $"$PIXSE,CONFIG,{Header},{GetIndex(altitudeMode)}*";

            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);

            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        /// <summary>
        /// Only indices 0 (None) and 1 (GPS) are valid for this product; any other index throws.
        /// </summary>
        private static AltitudeMode GetMode(int index)
        {
            switch (index)
            {
                case 0:
                    return AltitudeMode.None;
                case 1:
                    return AltitudeMode.GPS;
                default:
                    throw new ArgumentOutOfRangeException($"Index {index} not valid for selected product");
            }
        }

        private static int GetIndex(AltitudeMode mode)
        {
            // This rejects any mode whose raw value is above 1, so it relies on None and GPS being
            // numbered 0 and 1; a negative value is not rejected.
            if ((int)mode > 1)
            {
                throw new ArgumentOutOfRangeException($"{mode} is an invalid mode for product");
            }

            return (int)mode;
        }

        public static async Task<AirLandAltitudeCalculationModeSentence?> SetAsync(
            IIxBlueRequester requester,
            AltitudeMode config,
            double timeout)
        {
            var sentence = (AirLandAltitudeCalculationModeSentence?)(await requester.SendConfigMessageAndGetReplyAsync(
                                                                         GetMessage(config),
                                                                         AltitudeCalculationModeSentence.QueryMessage(),
                                                                         Header,
                                                                         timeout));

            // If the message failed or returned a different altitude mode the operation failed.
            if (sentence is null || config != sentence.AltitudeMode)
            {
                throw new InsCommandFailedException("Failed to set lever arms");
            }

            return sentence;
        }

        public static async Task<AirLandAltitudeCalculationModeSentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null when no reply arrives within the timeout.
            return (AirLandAltitudeCalculationModeSentence?)await requester.RequestStateAndGetReplyAsync(
                       AltitudeCalculationModeSentence.QueryMessage(),
                       Header,
                       timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(AirLandAltitudeCalculationModeSentence? other)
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
