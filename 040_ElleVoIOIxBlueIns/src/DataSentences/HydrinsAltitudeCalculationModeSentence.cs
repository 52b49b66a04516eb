/*
 * Reads and writes the altitude calculation mode setting for a unit that supports three modes,
 * mapping wire indices 0, 1 and 2 to None, GPS and Hydro and back again. The constructor reads the
 * index field of a comma-split reply through GetMode. GetMessage turns a mode into a checksummed
 * set message through GetIndex. SetAsync sends that message, reads the setting back under the
 * shared header and checks the echoed mode, while GetAsync only queries.
 */
namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.IO.IxBlueIns.Models;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Hydrins Altitude Calculation Mode Sentence.
    /// </summary>
    public class HydrinsAltitudeCalculationModeSentence : AltitudeCalculationModeSentence, IEquatable<HydrinsAltitudeCalculationModeSentence>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HydrinsAltitudeCalculationModeSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public HydrinsAltitudeCalculationModeSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            // The index is field 3, after header, sub type and config type; for example, a reply
            // whose last field is "2" yields Hydro.
            this.AltitudeMode = GetMode(int.Parse(split[(int)MessageFields.Index]));
        }

        /// <summary>
        /// Builds a set message.
        /// </summary>
        /// <param name="altitudeMode">Altitude mode to set.</param>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string GetMessage(AltitudeMode altitudeMode)
        {
            // GetIndex runs before the checksum is built, so an unsupported mode throws and no
            // message is produced.
            string unchecksumMessage = $"$PIXSE,CONFIG,{Header},{GetIndex(altitudeMode)}*";

            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);

            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        private static AltitudeMode GetMode(int index)
        {
            switch (index)
            {
                case 0:
                    return AltitudeMode.None;
                case 1:
                    return AltitudeMode.GPS;
                case 2:
                    return AltitudeMode.Hydro;
                default:
                    throw new ArgumentOutOfRangeException($"Index {index} not valid for selected product");
            }
        }

        /// <summary>
        /// The switch maps each mode explicitly instead of casting, so a wire index need not equal
        /// the enum's numeric value, and every mode other than these three is rejected.
        /// </summary>
        private static int GetIndex(AltitudeMode mode)
        {
            switch (mode)
            {
                case AltitudeMode.None:
                    return 0;
                case AltitudeMode.GPS:
                    return 1;
                case AltitudeMode.Hydro:
                    return 2;
                default:
                    throw new ArgumentOutOfRangeException($"{mode} is an invalid mode for product");
            }
        }

        public static async Task<HydrinsAltitudeCalculationModeSentence?> SetAsync(IIxBlueRequester requester, AltitudeMode config, double timeout)
        {
            // The query and header come from the shared base class, and the reply is cast to this
            // type.
            var sentence =
                (HydrinsAltitudeCalculationModeSentence?)await requester.SendConfigMessageAndGetReplyAsync(
                    GetMessage(config),
                    AltitudeCalculationModeSentence.QueryMessage(),
                    Header,
                    timeout);
            // A null reply and a different echoed mode both count as failure, so a normal return
            // always carries the requested mode.
            if (sentence is null || config != sentence.AltitudeMode)
            {
                throw new InsCommandFailedException("Failed to set lever arms");
            }

            return sentence;
        }

        public static async Task<HydrinsAltitudeCalculationModeSentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // The reply is passed through unchecked, null included.
            return (HydrinsAltitudeCalculationModeSentence?)await requester.RequestStateAndGetReplyAsync(
                       AltitudeCalculationModeSentence.QueryMessage(),
                       Header,
                       timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(HydrinsAltitudeCalculationModeSentence? other)
        {
            if (other is null)
            {
                return false;
            }

            // System time is ignored, and only the mode is compared.
            return other.AltitudeMode == this.AltitudeMode;
        }
    }
}
