/*
 * Pressure-sensor settings: forward, starboard and down lever arm, a depth offset, the depth-rate
 * period KellRate, the rate threshold RChange, and which message type and input port the sensor
 * uses. LodestarConfig sets MessageType and InputPort after parsing the port list. The copy
 * constructor shares the same Port object rather than making a new one.
 */
using System;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Config
{
    internal class PressConfig : BindableObject, IEquatable<PressConfig>
    {
        /// <summary>
        /// Lengths and RChange start as Invalid. KellRate starts at 0, MessageType at the enum's
        /// default and InputPort at null.
        /// </summary>
        public PressConfig()
        {
            Forward = Length.Invalid;
            Starboard = Length.Invalid;
            Down = Length.Invalid;
            Offset = Length.Invalid;
            RChange = Speed.Invalid;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public PressConfig(PressConfig other)
        {
            Forward = other.Forward;
            Starboard = other.Starboard;
            Down = other.Down;
            Offset = other.Offset;
            KellRate = other.KellRate;
            RChange = other.RChange;
            MessageType = other.MessageType;
            // Port is a class, so the copy and the original refer to the same port object.
            InputPort = other.InputPort;
        }

        public Length Forward { get; set; }

        public Length Starboard { get; set; }

        public Length Down { get; set; }

        public Length Offset { get; set; }

        /// <summary>
        /// Internal depth rate calculation period, in seconds.
        /// </summary>
        public double KellRate { get; set; }

        /// <summary>
        /// Depth Change rate threshold for falling edge of digital out
        /// </summary>
        public Speed RChange { get; set; }

        public PressureDepthMessageType MessageType { get; set; }

        public Port InputPort { get; set; }

        /// <summary>
        /// All eight fields take part. InputPort is compared with ==. KellRate uses double.Equals,
        /// which counts NaN as equal to NaN.
        /// </summary>
        public bool Equals(PressConfig other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            if (Forward.Equals(other.Forward)
                && Starboard.Equals(other.Starboard)
                && Down.Equals(other.Down)
                && Offset.Equals(other.Offset)
                && KellRate.Equals(other.KellRate)
                && RChange.Equals(other.RChange)
                && MessageType == other.MessageType
                && InputPort == other.InputPort)
            {
                return true;
            }
            return false;
        }
    }
}
