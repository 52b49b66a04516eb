/*
 * Gives display text for three of the setting enums. Each switch maps every named member and
 * throws ArgumentOutOfRangeException for any other value.
 */
using System;
using ElleVo.Configuration;
using Environment = System.Environment;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public static class Ranger2Extensions
    {
        /// <summary>
        /// "Not Tracked" has a space, unlike the "NotTracked" that Extensions.ToFormatString writes
        /// and ToTrackingState requires, so this text cannot be parsed back with ToTrackingState.
        /// </summary>
        public static string ToDisplayString(this TrackingState value)
        {
            switch (value)
            {
                case TrackingState.NotTracked:
                    return "Not Tracked";
                case TrackingState.Tracked:
                    return "Tracked";
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        /// <summary>
        /// Produces the same strings as Extensions.ToFormatString for power, so each result also
        /// parses back through ToTransceiverPower.
        /// </summary>
        public static string ToDisplayString(this TransceiverPower value)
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
        /// Matches the gain strings of Extensions.ToFormatString, so ToTransceiverGain reads each
        /// one back. Auto and the tens from 0 to 70 are the only mapped values.
        /// </summary>
        public static string ToDisplayString(this TransceiverGain value)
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
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
