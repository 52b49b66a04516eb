/*
 * Defines the beacon enums: flag sets for capabilities, wake-up tones and 6G diagnostics, and an
 * ordered list of activity durations.
 */
using System;
using ElleVo.Common;

namespace ElleVo.Acoustics.Models
{
    [Flags]
    public enum BeaconCapabilities
    {
         /// <summary>
         /// USBL and LBL are separate bits, so a beacon with both reads as 3.
         /// </summary>
         None = 0,

         USBL = 0b00000001,

         LBL = 0b00000010
    }

    public enum ActivityTime
    {
        /// <summary>
        /// No values are given, so members number 0 to 14 in order, and reordering them changes
        /// every value.
        /// </summary>
        S2, S30, M1, M4, M8, M16, H1, H4, H16, D2, D4, D8, D16, D32,Permanent
    }

    [Flags]
    public enum WakeUpTone
    {
        W1         = 0b00000001,
        W2         = 0b00000010,
        Both       = 0b00000011
    }

    [Flags]
    public enum Diag6GFlags
    {
        None    = 0b00000000,
        XC        = 0b00000001,
        SNR       = 0b00000010,
        DBV       = 0b00000100,
        SINR      = 0b00001000,
        SL        = 0b00010000,
        DOP       = 0b00100000,
        TEL       = 0b01000000,
        FEC       = 0b10000000,
        CRP       = 0b00000001_00000000,
        E         = 0b00000010_00000000,
        IFL       = 0b00000100_00000000,
        /// <summary>
        /// All is 2047, the eleven bits XC through IFL.
        /// </summary>
        All       = 0b00000000_00000111_11111111
    }
}
