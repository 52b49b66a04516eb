using System;
using ElleVo.Common.Ais;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Class B static data report (ITU-R M.1371, message 24). Part A (number 0) carries the name,
    /// part B (number 1) the ship type, vendor, call sign and dimensions; the fields of the other
    /// part stay empty.
    /// </summary>
    internal class AisMessageType24
    {
        public static AisMessageType24 FromSixBit(TimeSpan timeStamp, SixBit state)
        {
            var msg = new AisMessageType24();
            // 0-5 already extracted
            msg.UtcTime = TimeController.UtcFromSystem(timeStamp);
            msg.MessageType = 24;
            msg.RepeatIndicator = state.GetUInt(2);
            msg.Mmsi = state.GetUInt(30);
            msg.PartNumber = state.GetUInt(2);
            msg.VesselName = string.Empty;
            msg.VendorId = string.Empty;
            msg.CallSign = string.Empty;

            if (msg.PartNumber == 0)
            {
                // Part A: 40-159 name, 160-167 spare
                msg.VesselName = state.GetWord(20, 6);
                return msg;
            }

            // Part B
            msg.ShipType = (ShipType)state.GetUInt(8);
            // 3 six-bit characters of manufacturer id, then unit model code and serial number.
            msg.VendorId = state.GetWord(3, 6);
            msg.Model = state.GetUInt(4);
            msg.Serial = state.GetUInt(20);
            msg.CallSign = state.GetWord(7, 6);
            // An auxiliary craft (MMSI 98MIDxxxx) sends its mother ship's MMSI in place of the
            // dimensions.
            if (msg.Mmsi / 10000000 == 98)
            {
                msg.MothershipMmsi = state.GetUInt(30);
            }
            else
            {
                msg.DimensionToBowInt = state.GetUInt(9);
                msg.DimensionToSternInt = state.GetUInt(9);
                msg.DimensionToPortInt = state.GetUInt(6);
                msg.DimensionToStbdInt = state.GetUInt(6);
            }
            // 162-167 spare
            return msg;
        }

        public uint MessageType { get; set; }

        public uint RepeatIndicator { get; set; }

        public uint Mmsi { get; set; }

        /// <summary>
        /// 0 for part A, 1 for part B.
        /// </summary>
        public uint PartNumber { get; set; }

        public string VesselName { get; set; }

        public ShipType ShipType { get; set; }

        public string VendorId { get; set; }

        public uint Model { get; set; }

        public uint Serial { get; set; }

        public string CallSign { get; set; }

        public uint DimensionToBowInt { get; set; }

        public uint DimensionToSternInt { get; set; }

        public uint DimensionToPortInt { get; set; }

        public uint DimensionToStbdInt { get; set; }

        public uint MothershipMmsi { get; set; }

        public DateTime UtcTime { get; set; }
    }
}
