/*
 * Converts the Ranger2 setting enums to and from their text forms. Each ToFormatString maps an
 * enum member to one string, and each ToX parser maps a string back. Matching is exact and
 * case-sensitive, and anything unmatched, including null, throws ArgumentOutOfRangeException. The
 * parsers also accept a few alternate spellings, so any string that ToFormatString produces parses
 * back to the same member.
 */
using System;
using System.Xml.Linq;
using ElleVo.Configuration;
using Environment = System.Environment;
using String = System.String;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public static class Extensions
    {
        /// <summary>
        /// Emits the spaced form "Ultra Low". A value outside the five named members, such as an
        /// integer cast to the enum, reaches default and throws.
        /// </summary>
        public static string ToFormatString(this TransceiverPower value)
        {
            switch (value)
            {
                case TransceiverPower.UltraLow:
                    return "Ultra Low";
                case TransceiverPower.Low:
                    return "Low";
                case TransceiverPower.Medium:
                    return "Medium";
                case TransceiverPower.High:
                    return "High";
                case TransceiverPower.Maximum:
                    return "Maximum";
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// "Ultra Low" and "UltraLow" map to the same member, and so do "Max" and "Maximum". Either
        /// spelling is therefore accepted, while ToFormatString writes only "Ultra Low" and
        /// "Maximum". There is no trimming or case folding, so "ultra low" or " Low" throws.
        /// </summary>
        public static TransceiverPower ToTransceiverPower(this string value)
        {
            switch (value)
            {
                case "Ultra Low":
                case "UltraLow":
                    return TransceiverPower.UltraLow;
                case "Low":
                    return TransceiverPower.Low;
                case "Medium":
                    return TransceiverPower.Medium;
                case "High":
                    return TransceiverPower.High;
                case "Max":
                case "Maximum":
                    return TransceiverPower.Maximum;
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// Unlike its siblings, this switch has no default. Any unmatched value falls out of the
        /// switch to the throw below, with the same result.
        /// </summary>
        public static string ToFormatString(this TransceiverGain value)
        {
            switch (value)
            {
                case TransceiverGain.Auto:
                    return "Auto";
                case TransceiverGain._0:
                    return "0";
                case TransceiverGain._10:
                    return "10";
                case TransceiverGain._20:
                    return "20";
                case TransceiverGain._30:
                    return "30";
                case TransceiverGain._40:
                    return "40";
                case TransceiverGain._50:
                    return "50";
                case TransceiverGain._60:
                    return "60";
                case TransceiverGain._70:
                    return "70";
            }

            throw new ArgumentOutOfRangeException("value", value, null);
        }

        /// <summary>
        /// Only "Auto" and the multiples of ten from "0" to "70" are accepted. For example, "35" or
        /// "Auto " throws rather than being rounded or trimmed.
        /// </summary>
        public static TransceiverGain ToTransceiverGain(this string value)
        {
            switch (value)
            {
                case "Auto":
                    return TransceiverGain.Auto;
                case "0":
                    return TransceiverGain._0;
                case "10":
                    return TransceiverGain._10;
                case "20":
                    return TransceiverGain._20;
                case "30":
                    return TransceiverGain._30;
                case "40":
                    return TransceiverGain._40;
                case "50":
                    return TransceiverGain._50;
                case "60":
                    return TransceiverGain._60;
                case "70":
                    return TransceiverGain._70;
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// "Inactive" and "Active" are the only forms in either direction.
        /// </summary>
        public static string ToFormatString(this AcousticTracking value)
        {
            switch (value)
            {
                case AcousticTracking.Inactive:
                    return "Inactive";
                case AcousticTracking.Active:
                    return "Active";
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// Job.FromXElement uses this for the AcousticTracking attribute, so an unrecognised value
        /// there throws out of that whole load.
        /// </summary>
        public static AcousticTracking ToAcousticTracking(this string value)
        {
            switch (value)
            {
                case "Inactive":
                    return AcousticTracking.Inactive;
                case "Active":
                    return AcousticTracking.Active;
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// Only Disabled and TxRx are mapped, here and in ToTxRxMode below; any other value throws
        /// in either direction.
        /// </summary>
        public static string ToFormatString(this TxRxMode value)
        {
            switch (value)
            {
                case TxRxMode.Disabled:
                    return "Disabled";
                case TxRxMode.TxRx:
                    return "TxRx";
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        public static TxRxMode ToTxRxMode(this string value)
        {
            switch (value)
            {
                case "Disabled":
                    return TxRxMode.Disabled;
                case "TxRx":
                    return TxRxMode.TxRx;
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// Writes "NotTracked" with no space, the form ToTrackingState reads.
        /// Ranger2Extensions.ToDisplayString writes "Not Tracked" instead, and this parser rejects
        /// that.
        /// </summary>
        public static string ToFormatString(this TrackingState value)
        {
            switch (value)
            {
                case TrackingState.NotTracked:
                    return "NotTracked";
                case TrackingState.Tracked:
                    return "Tracked";
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// Accepts exactly "Tracked" and "NotTracked"; a null string falls to default and throws.
        /// </summary>
        public static TrackingState ToTrackingState(this string value)
        {
            switch (value)
            {
                case "NotTracked":
                    return TrackingState.NotTracked;
                case "Tracked":
                    return TrackingState.Tracked;
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
