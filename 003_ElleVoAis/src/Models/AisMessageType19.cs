using System;
using ElleVo.Common.Ais;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Extended Class B equipment position report (ITU-R M.1371, message 19, 312 bits): a type 18
    /// position plus name, ship type and dimensions, decoded field by field in protocol bit order.
    /// </summary>
    internal class AisMessageType19
    {
        public static AisMessageType19 FromSixBit(TimeSpan timeStamp, SixBit state)
        {
            var msg = new AisMessageType19();
            // 0-5 already extracted
            msg.UtcTime = TimeController.UtcFromSystem(timeStamp);
            msg.MessageType = 19;
            msg.RepeatIndicator = state.GetUInt(2);
            msg.Mmsi = state.GetUInt(30);
            // 38-45 reserved
            state.Get6Bit(8);
            uint sog = state.GetUInt(10);
            // Tenths of a knot, and 1023 means not available.
            msg.Sog = sog == 1023 ? double.NaN : sog * 0.1;
            msg.Accuracy = state.GetBool();
            // 1/10000 minute, as in type 18.
            msg.Longitude = state.GetDouble(28, 600000.0);
            msg.Latitude = state.GetDouble(27, 600000.0);
            uint cog = state.GetUInt(12);
            // Tenths of a degree, and 3600 means not available.
            msg.Cog = cog == 3600 ? double.NaN : cog * 0.1;
            uint hdg = state.GetUInt(9);
            // Whole degrees, and 511 means not available.
            msg.Hdg = hdg == 511 ? double.NaN : hdg;
            msg.TimeStamp = state.GetUInt(6);
            // 139-142 reserved
            state.Get6Bit(4);
            msg.VesselName = state.GetWord(20, 6);
            msg.ShipType = (ShipType)state.GetUInt(8);
            msg.DimensionToBowInt = state.GetUInt(9);
            msg.DimensionToSternInt = state.GetUInt(9);
            msg.DimensionToPortInt = state.GetUInt(6);
            msg.DimensionToStbdInt = state.GetUInt(6);
            msg.FixType = (Epfd)state.GetUInt(4);
            msg.Raim = state.GetBool();
            msg.Dte = state.GetBool();
            msg.Assigned = state.GetBool();
            // 308-311 spare
            return msg;
        }

        public uint MessageType { get; set; }

        public uint RepeatIndicator { get; set; }

        public uint Mmsi { get; set; }

        /// <summary>
        /// Speed over ground in knots; NaN when not available.
        /// </summary>
        public double Sog { get; set; }

        public bool Accuracy { get; set; }

        public double Longitude { get; set; }

        public double Latitude { get; set; }

        public double Cog { get; set; }

        public double Hdg { get; set; }

        /// <summary>
        /// Second of the UTC minute.
        /// </summary>
        public uint TimeStamp { get; set; }

        public string VesselName { get; set; }

        public ShipType ShipType { get; set; }

        public uint DimensionToBowInt { get; set; }

        public uint DimensionToSternInt { get; set; }

        public uint DimensionToPortInt { get; set; }

        public uint DimensionToStbdInt { get; set; }

        public Epfd FixType { get; set; }

        public bool Raim { get; set; }

        public bool Dte { get; set; }

        public bool Assigned { get; set; }

        public DateTime UtcTime { get; set; }
    }
}
