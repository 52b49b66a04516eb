/*
 * Base for the $PIXSE configuration sentences, holding the helpers they share. IsConfig and
 * IsPortConfig classify a split NMEA line by its leading tokens, subclasses build queries through
 * QueryMessage(header) and match replies through ThisIsMe, and GetQueryStrings gathers one query
 * per setting so the whole configuration can be requested in one pass. CharToPort converts between
 * port letters and Port values, and DevicesFromProtocol maps an input protocol to the device kinds
 * it can feed. Every member except the constructor is static, so no state is shared between calls.
 */
using System;
using Caliburn.Micro;
using System.Collections.Generic;
using System.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public abstract class ConfigSentence : NmeaSentence
    {
        protected ConfigSentence(TimeSpan systemTime)
            : base(systemTime) {
        }

        /// <summary>
        /// True only when there are at least two tokens, the first "$PIXSE" and the second "CONFIG"
        /// or "TEXT__"; a null or one-token array gives false instead of throwing. The TEXT__ case
        /// lets sentences in the form built by TextConfigSentence.GetFirmwareMessage count as
        /// config.
        /// </summary>
        public static bool IsConfig(string[] split)
        {
            if (split == null || split.Length < 2)
            {
                return false;
            }
            return split[0] == "$PIXSE" &&
                   (split[1] == "CONFIG" || split[1] == "TEXT__");
        }

        /// <summary>
        /// Matches "$PHCNF" on the first token alone; a null or empty array gives false.
        /// </summary>
        public static bool IsPortConfig(string[] split)
        {
            if (split == null || split.Length < 1)
            {
                return false;
            }
            return split[0] == "$PHCNF";
        }



        /// <summary>
        /// Letters 'A' to 'G' map to consecutive Port values starting at 1: 'C' gives 67 - 65 + 1 =
        /// 3. Any other character, including lower case, gives Port.None.
        /// </summary>
        public static Port CharToPort(char charIn) {
            if (charIn >= 'A' && charIn <= 'G') {
                return (Port)(Convert.ToInt32(charIn) - Convert.ToInt32('A') + 1);
            }
            return Port.None;
        }
        /// <summary>
        /// Inverse of the char overload: Port value 3 gives 3 - 1 + 65 = 67, which is 'C'. No range
        /// check is made, so a value outside 1 to 7 yields a character outside 'A' to 'G'.
        /// </summary>
        public static char CharToPort(Port portIn) {
            return (char) ((int) portIn - 1  + Convert.ToInt32('A'));
        }

        /// <summary>
        /// Returns a new array of 36 query strings in list order; USBL sentences get one query for
        /// each of the three beacons and the input port sentences one for each of ports A to D.
        /// </summary>
        public static string[] GetQueryStrings()
        {
            var queries = new List<String>
            {
                AxisOrientationSentence.QueryMessage(),
                MainLeverArmSentence.QueryMessage(),
                MainMountingAngleSentence.QueryMessage(),
                AltitudeCalculationModeSentence.QueryMessage(),
                BottomTrackFilterSentence.QueryMessage(),
                WaterTrackFilterSentence.QueryMessage(),
                DvlInterfaceSentence.QueryMessage(),
                DvlLeverArmSentence.QueryMessage(),
                DvlMountingAngleSentence.QueryMessage(),
                GpsFilterSentence.QueryMessage(),
                GpsInterfaceSentence.QueryMessage(),
                GpsLeverArmSentence.QueryMessage(),
                Gps2FilterSentence.QueryMessage(),
                Gps2InterfaceSentence.QueryMessage(),
                DepthSensorFilterSentence.QueryMessage(),
                DepthInterfaceSentence.QueryMessage(),
                DepthLeverArmSentence.QueryMessage(),
                UsblLeverArmSentence.QueryMessage(UsblBeacon.USBL1),
                UsblLeverArmSentence.QueryMessage(UsblBeacon.USBL2),
                UsblLeverArmSentence.QueryMessage(UsblBeacon.USBL3),
                UsblFilterSentence.QueryMessage(UsblBeacon.USBL1),
                UsblFilterSentence.QueryMessage(UsblBeacon.USBL2),
                UsblFilterSentence.QueryMessage(UsblBeacon.USBL3),
                UsblInterfaceSentence.QueryMessage(UsblBeacon.USBL1),
                UsblInterfaceSentence.QueryMessage(UsblBeacon.USBL2),
                UsblInterfaceSentence.QueryMessage(UsblBeacon.USBL3),
                UsblBeaconWatchSentence.QueryMessage(),
                UsblMaxBeaconsSentence.QueryMessage(),
                InputPortConfigurationSentence.QueryMessage(Port.A),
                InputPortConfigurationSentence.QueryMessage(Port.B),
                InputPortConfigurationSentence.QueryMessage(Port.C),
                InputPortConfigurationSentence.QueryMessage(Port.D),
                InputDeviceSelectionSentence.QueryMessage(Port.A),
                InputDeviceSelectionSentence.QueryMessage(Port.B),
                InputDeviceSelectionSentence.QueryMessage(Port.C),
                InputDeviceSelectionSentence.QueryMessage(Port.D)
            };
            return queries.ToArray();
        }

        /// <summary>
        /// Exact, case-sensitive comparison; a null header throws NullReferenceException because
        /// Equals is called on it.
        /// </summary>
        protected static bool ThisIsMe(string classHeader, string header)
        {
            return (header.Equals(classHeader));
        }

        /// <summary>
        /// Leaves two empty fields after the header, then puts the checksum after '*' and ends with
        /// CR LF. For header "UTMWGS" the text before the checksum is "$PIXSE,CONFIG,UTMWGS,,*".
        /// </summary>
        protected static string QueryMessage(string classHeader)
        {
            var sentence = $"$PIXSE,CONFIG,{classHeader},,*" ;
            sentence += NmeaSentence.GetChecksum(sentence) + "\r\n";
            return sentence;
        }

        /// <summary>
        /// Returns the ProtocolDevices flags a protocol can feed, combined with bitwise OR; for
        /// example GPS gives GPS1 | GPS2 | UTC. Several protocols share a set, IXSEA_AUV gives All,
        /// and any protocol not listed gives None.
        /// </summary>
        public static ProtocolDevices DevicesFromProtocol(Protocol protocol)
        {
            switch (protocol)
            {
                case Protocol.RDI_PD6:
                case Protocol.RDI_PD0:
                    return ProtocolDevices.DVL | ProtocolDevices.DEPTH;
                case Protocol.RDI_PD4:
                case Protocol.RDI_PD3:
                case Protocol.RDI_PD3_RT:
                    return ProtocolDevices.DVL;
                case Protocol.GPS:
                    return ProtocolDevices.GPS1 | ProtocolDevices.GPS2 | ProtocolDevices.UTC;
                case Protocol.PAROSCIENTIFIC:
                    return ProtocolDevices.DEPTH;
                case Protocol.HALLIBURTON:
                    return ProtocolDevices.GPS1 | ProtocolDevices.GPS2 | ProtocolDevices.LBL | ProtocolDevices.USBL1 |  ProtocolDevices.USBL2 | ProtocolDevices.USBL3 | ProtocolDevices.UTC;
                case Protocol.USBL_LBL_CTD:
                    return ProtocolDevices.LBL | ProtocolDevices.USBL1 | ProtocolDevices.USBL2 | ProtocolDevices.USBL3 | ProtocolDevices.CTD | ProtocolDevices.DEPTH;
                case Protocol.SOC_AUTOSUB:
                    return ProtocolDevices.DVL | ProtocolDevices.DEPTH;
                case Protocol.EXT_SENSOR_BIN:
                    return ProtocolDevices.GPS1 | ProtocolDevices.GPS2 | ProtocolDevices.DVL | ProtocolDevices.DEPTH;
                case Protocol.AUVG_3000:
                case Protocol.SENIN:
                    return ProtocolDevices.GPS1 | ProtocolDevices.GPS2 | ProtocolDevices.DEPTH | ProtocolDevices.UTC;
                case Protocol.MICRO_IN:
                case Protocol.CTD_SBE:
                    return ProtocolDevices.CTD;
                case Protocol.GAPS_STD:
                    return ProtocolDevices.GPS1 | ProtocolDevices.GPS2 | ProtocolDevices.USBL1 | ProtocolDevices.USBL2 | ProtocolDevices.USBL3 | ProtocolDevices.UTC;
                case Protocol.SVP_70:
                case Protocol.SEAKING_700:
                case Protocol.MINI_SVS:
                case Protocol.SVX2:
                    return ProtocolDevices.CTD | ProtocolDevices.DEPTH;
                case Protocol.IXSEA_AUV:
                    return ProtocolDevices.All;
                case Protocol.APOS_PSIMSSB:
                case Protocol.POSIDONIA:
                case Protocol.USBL_INPUT:
                case Protocol.EIVA:
                case Protocol.APOS_PSIM_LBP:
                case Protocol.USBLBOX_PP:
                    return ProtocolDevices.AllUSBL;
                case Protocol.RAMSES_PP:
                    return ProtocolDevices.LBL | ProtocolDevices.CTD | ProtocolDevices.DEPTH;
                case Protocol.PRESSURE_SENSOR:
                    return ProtocolDevices.DEPTH;
                case Protocol.SBE49:
                    return ProtocolDevices.CTD | ProtocolDevices.DEPTH;
                case Protocol.NRK_DF21:
                    return ProtocolDevices.DVL | ProtocolDevices.CTD | ProtocolDevices.DEPTH;
                case Protocol.TERPS8000:
                    return ProtocolDevices.DEPTH;
                default:
                    return ProtocolDevices.None;
            }
        }
    }
}
