using ElleVo.Common.Ais;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Class B position report decoded field by field; the reads must stay in protocol bit order
    /// because each one advances the shared cursor.
    /// </summary>
    public class AisMessageType18 : ICommonDynamic
    {
        public static AisMessageType18 FromSixBit(TimeSpan timeStamp, SixBit state)
        {
            var msg = new AisMessageType18();
            // 0-5 already extracted
            msg.UtcTime = TimeController.UtcFromSystem(timeStamp);
            msg.MessageType = 18;
            // Bits are consumed even for fields that are only skipped, to keep later fields
            // aligned.
            msg.RepeatIndicator = state.GetUInt(2);
            msg.Mmsi = state.GetUInt(30);
            // 38-45 unused
            state.Get6Bit(8);
            uint sog = state.GetUInt(10);
            // Raw value is tenths of a knot: 123 gives 12.3 kn, and 1023 means not available.
            msg.Sog = sog == 1023 ? double.NaN : sog * 0.1; // knots
            msg.Accuracy = state.GetBool();
            // Raw value is in 1/10000 minute; dividing by 600000 gives degrees, e.g. 6000000 gives
            // 10.0.
            msg.Longitude = state.GetDouble(28, 600000.0);
            msg.Latitude = state.GetDouble(27, 600000.0);
            uint cog = state.GetUInt(12);
            // Tenths of a degree: 2705 gives 270.5°, and 3600 means not available.
            msg.Cog = cog == 3600 ? double.NaN : cog * 0.1; // deg
            uint hdg = state.GetUInt(9);
            // Whole degrees, and 511 means not available.
            msg.Hdg = hdg == 511 ? double.NaN : hdg; // deg
            msg.TimeStamp = state.GetUInt(6);
            // 140-141 reserved
            state.Get6Bit(2);
            msg.CsUnit = state.GetBool();
            msg.Display = state.GetBool();
            msg.Dsc = state.GetBool();
            msg.Band = state.GetBool();
            msg.Msg22 = state.GetBool();
            msg.Assigned = state.GetBool();
            msg.RAIM = state.GetBool();
            // The 19 radio-status bits are kept raw, without decoding.
            msg.RadioStatus = state.GetUInt(19);
            return msg;
        }

        public uint MessageType { get; set; }

        public uint RepeatIndicator { get; set; }

        public uint Mmsi { get; set; }

        /// <summary>
        /// Speed over ground, 
        /// 1023 means timed out, convert to double.NaN
        /// </summary>
        public double Sog { get; set; }

        /// <summary>
        /// 1 == high accuracy
        /// </summary>
        public bool Accuracy { get; set; }

        /// <summary>
        /// Longitude is scaled by 600,000 minutes
        /// Ais uses degrees internally, so 
        /// we're just keeping a momentary value for the conversion
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Latitude is scaled by 600,000 minutes
        /// Ais uses degrees internally, so 
        /// we're just keeping a momentary value for the conversion
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Course over ground = compass bearing
        /// convert 3600 to double.NaN
        /// </summary>
        public double Cog { get; set; }

        /// <summary>
        /// True heading = heading from gyro
        /// convert 511 to double.NaN
        /// </summary>
        public double Hdg { get; set; }

        /// <summary>
        /// Second utc timestamp within the current minute
        /// </summary>
        public uint TimeStamp { get; set; }

        /// <summary>
        /// 0 - messages sent with SOTDMA
        /// 1 - messages sent with CSTDMA
        /// </summary>
        public bool CsUnit { get; set; }

        /// <summary>
        /// 0 = station has no display capability (not displaying msg22)
        /// 1 = station has display capability
        /// </summary>
        public bool Display { get; set; }

        /// <summary>
        /// 0 = station does not have DSC (channel 70) capability
        /// 1 = station has DSC (channel 70) 
        /// </summary>
        public bool Dsc { get; set; }

        /// <summary>
        /// 0 = station can not switch frequency bands
        /// 1 = station can switch frequency bands
        /// </summary>
        public bool Band { get; set; }

        /// <summary>
        /// 0 - Mode 1 station: Does not accept message type 22:
        /// assigned mode (frequency channels set according to a schedule)
        /// 1 - Mode 2 station: Accepts message type 22: assigned mode (frequency channels are set remotely)
        /// </summary>
        public bool Msg22 { get; set; }

        /// <summary>
        /// 0 - station operating in autonomous and continuous channel access mode
        /// 1 - station operating in assigned mode
        /// </summary>
        public bool Assigned { get; set; }

        /// <summary>
        /// 0 = RAIM not in use,
        /// 1 = RAIM in use
        /// </summary>
        public bool RAIM { get; set; }

        /// <summary>
        /// Radio Status
        /// SOTDMA or ITDMA
        /// </summary>
        public uint RadioStatus { get; set; }

        public DateTime UtcTime { get; set; }

        public int StaticHash { get; set; }
    }
}
