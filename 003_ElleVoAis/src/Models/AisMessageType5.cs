using System;
using ElleVo.Common.Ais;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Class A static and voyage related data (ITU-R M.1371, message 5, 424 bits, sent in two
    /// sentences), decoded field by field in protocol bit order.
    /// </summary>
    internal class AisMessageType5
    {
        public static AisMessageType5 FromSixBit(TimeSpan timeStamp, SixBit state)
        {
            var msg = new AisMessageType5();
            // 0-5 already extracted
            msg.UtcTime = TimeController.UtcFromSystem(timeStamp);
            msg.MessageType = 5;
            msg.RepeatIndicator = state.GetUInt(2);
            msg.Mmsi = state.GetUInt(30);
            msg.AisVersion = state.GetUInt(2);
            msg.ImoNumber = state.GetUInt(30);
            // 7 six-bit characters
            msg.CallSign = state.GetWord(7, 6);
            // 20 six-bit characters
            msg.VesselName = state.GetWord(20, 6);
            msg.ShipType = (ShipType)state.GetUInt(8);
            // Dimensions from the reference point in whole metres.
            msg.DimensionToBowInt = state.GetUInt(9);
            msg.DimensionToSternInt = state.GetUInt(9);
            msg.DimensionToPortInt = state.GetUInt(6);
            msg.DimensionToStbdInt = state.GetUInt(6);
            msg.FixType = (Epfd)state.GetUInt(4);
            // ETA month, day, hour and minute; 0 (month, day) and 24 (hour), 60 (minute) mean not
            // available.
            msg.EtaMonth = state.GetUInt(4);
            msg.EtaDay = state.GetUInt(5);
            msg.EtaHour = state.GetUInt(5);
            msg.EtaMinute = state.GetUInt(6);
            // Tenths of a metre: 123 gives 12.3 m.
            msg.Draught = state.GetUInt(8) * 0.1;
            msg.Destination = state.GetWord(20, 6);
            msg.Dte = state.GetBool();
            // 423 spare
            return msg;
        }

        public uint MessageType { get; set; }

        public uint RepeatIndicator { get; set; }

        public uint Mmsi { get; set; }

        /// <summary>
        /// 0 = station compliant with ITU-R M.1371-1, 1 = -3, 2 = -5.
        /// </summary>
        public uint AisVersion { get; set; }

        public uint ImoNumber { get; set; }

        public string CallSign { get; set; }

        public string VesselName { get; set; }

        public ShipType ShipType { get; set; }

        public uint DimensionToBowInt { get; set; }

        public uint DimensionToSternInt { get; set; }

        public uint DimensionToPortInt { get; set; }

        public uint DimensionToStbdInt { get; set; }

        public Epfd FixType { get; set; }

        public uint EtaMonth { get; set; }

        public uint EtaDay { get; set; }

        public uint EtaHour { get; set; }

        public uint EtaMinute { get; set; }

        /// <summary>
        /// Draught in metres.
        /// </summary>
        public double Draught { get; set; }

        public string Destination { get; set; }

        /// <summary>
        /// Data terminal equipment: false when ready.
        /// </summary>
        public bool Dte { get; set; }

        public DateTime UtcTime { get; set; }
    }
}
