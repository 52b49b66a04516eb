/*
 * Defines device function flags, port numbers and CIS identifiers.
 */
using System;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Each member is its own bit, and the indented HPR400 and Modem are no different, so any mix
    /// can be ORed together, for example Transceiver plus SMS gives 5.
    /// </summary>
    [Flags]
    public enum FunctionLevel
    {
        None                     = 0b0000_0000_0000,
        Transceiver              = 0b0000_0000_0001,
            HPR400               = 0b0000_0000_0010,
        SMS                      = 0b0000_0000_0100,
            Modem                = 0b0000_0000_1000,
        Navigation               = 0b0000_0001_0000,
        Generation5Commands      = 0b0000_0010_0000,
        Generation6Commands      = 0b0000_0100_0000,
        NotUsed                  = 0b0000_1000_0000,
        IxmebexNavigation      = 0b0001_0000_0000,
        SubscriptionNavigation   = 0b0010_0000_0000,
        USBLEnabled              = 0b0100_0000_0000,
        AuthenticationPossible   = 0b1000_0000_0000,

        /// <summary>
        /// This is bit 12, value 4096, just above the twelve bits used by the members before it.
        /// </summary>
        AutonomousLogging        = 0b0001_0000_0000_0000
            
    }

    public enum Port
    {
        CommandPort = 0,

        DataPort = 1,

        SerialPort2 = 2,

        SerialPort3 = 3,

        SerialPort4 = 4,
        
        SerialPort5 = 5,

        /// <summary>
        /// Global is 7, and no member uses 6.
        /// </summary>
        Global = 7
    }

    public enum CIS
    {
        /// <summary>
        /// No values are given, so CIS1600 through CIS1614 number 0 to 14 in declared order.
        /// </summary>
        CIS1600,

        CIS1601,

        CIS1602,

        CIS1603,

        CIS1604,

        CIS1605,

        CIS1606,

        CIS1607,

        CIS1608,

        CIS1609,

        CIS1610,

        CIS1611,

        CIS1612,

        CIS1613,

        CIS1614
    }
}
