/*
 * Turns one fixed-column depth-sounder text message into typed depth, echo strength, heave and
 * timestamp values. Two column layouts are kept in static tables keyed by the field enums: one for
 * a single channel, and one for separate low- and high-frequency channels. The constructor picks
 * the layout from the message length and reads each field through Helpers. It fills only that
 * layout's properties and passes the raw buffer, offset and count to the DataSentence base.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Text;

namespace ElleVo.IO.SubBottom.Models
{
    /// <summary>
    /// Fields of the two-channel layout; DualFreqDict gives the column of each.
    /// </summary>
    public enum DualFreqFields
    {
        LowFrequencyStatus,
        DepthFromLowFreq,
        Unit,
        EchoStrengthLowFreq,
        HighFreqStatus,
        DepthFromHighFreq,
        EchoStrengthHighFreq,
        SignOfHeaveData,
        Heave,
        month,
        day,
        year,
        hours,
        minutes,
        second
    }
    /// <summary>
    /// Fields of the one-channel layout; SingleFreqDict gives the column of each.
    /// </summary>
    public enum SingleFreqFields
    {
        Status,
        Depth,
        Unit,
        month,
        day,
        year,
        hours,
        minutes,
        second,
        Heave,
        EchoStrength
    }
    public class Bathy2000 : DataSentence
    {
        /// <summary>
        /// Each field maps to (start, length) within the message; for example, low-frequency depth
        /// starts at 2 and takes 7 characters. SignOfHeaveData is the single character before heave.
        /// </summary>
        public static Dictionary<DualFreqFields, (int,int)> DualFreqDict = new Dictionary<DualFreqFields, (int, int)>
        {
            { DualFreqFields.LowFrequencyStatus, (1, 1)},
            { DualFreqFields.DepthFromLowFreq, (2, 7)},    
            { DualFreqFields.Unit, (9, 2) },
            { DualFreqFields.EchoStrengthLowFreq, (11, 5) },
            { DualFreqFields.HighFreqStatus, (17, 1) },
            { DualFreqFields.DepthFromHighFreq, (18, 7) },
            { DualFreqFields.EchoStrengthHighFreq, (26, 5) },
            { DualFreqFields.SignOfHeaveData, (31, 1) },
            { DualFreqFields.Heave, (32, 5) },
            { DualFreqFields.month, (38, 2) },
            { DualFreqFields.day, (41, 2) },
            { DualFreqFields.year, (44, 2) },
            { DualFreqFields.hours, (47, 2) },
            { DualFreqFields.minutes, (50, 2) },
            { DualFreqFields.second, (53, 5) }
        };
        /// <summary>
        /// Single-channel columns end at 37+5 = 42 characters, and heave here has no separate sign
        /// column.
        /// </summary>
        public static Dictionary<SingleFreqFields, (int, int)> SingleFreqDict = new Dictionary<SingleFreqFields, (int, int)>
        {
            { SingleFreqFields.Status, (1, 1)},
            { SingleFreqFields.Depth, (2, 7)},
            { SingleFreqFields.Unit, (9, 2) },
            { SingleFreqFields.EchoStrength, (11, 5) },
            { SingleFreqFields.Heave, (16, 5) },
            { SingleFreqFields.month, (22, 2) },
            { SingleFreqFields.day, (25, 2) },
            { SingleFreqFields.year, (28, 2) },
            { SingleFreqFields.hours, (31, 2) },
            { SingleFreqFields.minutes, (34, 2) },
            { SingleFreqFields.second, (37, 5) }
        };
        /// <summary>
        /// Factory that only forwards to the constructor, for callers that need a method reference
        /// rather than a constructor.
        /// </summary>
        public static Bathy2000 Create(TimeSpan systemTime, byte[] buffer, int offset, int count, string message)
        {
            return new Bathy2000(systemTime, buffer, offset, count, message);
        }
        public Bathy2000(TimeSpan systemTime, byte[] buffer, int offset, int count, string message) : base(systemTime, buffer, offset, count)
        {
            // The dual layout ends at 53+5 = 58 characters, so a 58-character message is dual and
            // a 42-character one is single; any length from 45 upward counts as dual.
            IsDualFrequency = message.Length > 44;
            if (IsDualFrequency)
            {
                // Only "V" sets the flag true; any other character, including a blank, gives
                // false.
                LowFrequencyStatus = Helpers.GetString(message, DualFreqFields.LowFrequencyStatus) == "V";
                // One unit column applies to both depths; echo strengths stay unitless doubles.
                Unit uom = Helpers.ToUnit(Helpers.GetString(message, DualFreqFields.Unit));
                LowFrequencyDepth = new Length(Helpers.GetDouble(message, DualFreqFields.DepthFromLowFreq), uom);
                LowFrequencyEchoStrength = Helpers.GetDouble(message, DualFreqFields.EchoStrengthLowFreq);
                HighFrequencyStatus = Helpers.GetString(message, DualFreqFields.HighFreqStatus) == "V";
                HighFrequencyDepth = new Length(Helpers.GetDouble(message, DualFreqFields.DepthFromHighFreq), uom);
                HighFrequencyEchoStrength = Helpers.GetDouble(message, DualFreqFields.EchoStrengthHighFreq);
                // Heave is taken as centimetres regardless of the unit field; its sign is the
                // separate character before it.
                double heave = Helpers.GetDouble(message, DualFreqFields.Heave);
                // For example, sign "-" with heave 12.5 gives -12.5 cm.
                Heave = Length.FromCentimetres(Helpers.GetString(message, DualFreqFields.SignOfHeaveData) == "-" ? -heave : heave);
                SentenceTime = Helpers.GetTimeStampDualFreq(message);
            }
            else
            {
                // Same rule as the dual flags: true only for "V".
                Status = Helpers.GetString(message, SingleFreqFields.Status) == "V";
                Unit uom = Helpers.ToUnit(Helpers.GetString(message, SingleFreqFields.Unit));
                Depth = new Length(Helpers.GetDouble(message, SingleFreqFields.Depth), uom);
                SentenceTime = Helpers.GetTimeStampSingleFreq(message);
                SingleFrequencyEchoStrength = Helpers.GetDouble(message, SingleFreqFields.EchoStrength);
                // No sign character is read, so a negative heave depends on a sign inside the
                // parsed digits.
                Heave = Length.FromCentimetres(Helpers.GetDouble(message, SingleFreqFields.Heave));
            }
        }
        /// <summary>
        /// Set by both branches, together with SentenceTime and Heave; callers should check it
        /// before reading channel-specific values.
        /// </summary>
        public bool IsDualFrequency { get; }
        /// <summary>
        /// Status, Depth and SingleFrequencyEchoStrength are assigned only for single-frequency
        /// messages and keep their default values otherwise.
        /// </summary>
        public bool Status { get; }
        public Length Depth { get; }
        public DateTime SentenceTime { get; }
        /// <summary>
        /// The low- and high-frequency properties are assigned only for dual messages and keep
        /// their default values in single mode.
        /// </summary>
        public bool LowFrequencyStatus { get; }
        public Length LowFrequencyDepth { get; }
        public double LowFrequencyEchoStrength { get; }
        public bool HighFrequencyStatus { get; }
        public Length HighFrequencyDepth { get; }
        public double HighFrequencyEchoStrength { get; }
        public Length Heave { get; }
        public double SingleFrequencyEchoStrength { get; }
    }
}
