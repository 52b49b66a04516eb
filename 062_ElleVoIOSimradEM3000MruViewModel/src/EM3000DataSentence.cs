/*
 * Parses the 10-byte EM3000 attitude datagram into roll, pitch, heave and heading, and turns one
 * datagram into heading, pitch/roll and heave observations. IsValidFrame is the check a decoder
 * runs before constructing, because the constructor only checks the length and throws on a wrong
 * one. Sigma values are not in the datagram: the decoder sets them on the object after
 * construction, and ToObservations passes them into each observation.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.IO.SimradEM3000Mru.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.SimradEM3000Mru
{
    /// <summary>
    /// The EM3000 attitude datagram, 10 bytes, values little-endian:
    /// byte 0 sensor status (0x00 or 0x90-0x9F valid, 0xA0-0xAF invalid), byte 1 header 0x90,
    /// bytes 2-3 roll and 4-5 pitch (signed, 0.01°, port up and bow up positive), bytes 6-7 heave
    /// (signed, cm, up positive), bytes 8-9 heading (unsigned, 0.01°, 0 to 359.99).
    /// </summary>
    [ObservationTypes(ObservationType.HeadingRollPitch | ObservationType.Heave)]
    public class EM3000DataSentence : DataSentence
    {
        public const int FrameLength = 10;
        public const byte Header = 0x90;

        public static bool IsHeader(byte status, byte header)
        {
            // Status 0x00 or any value from 0x90 to 0xAF passes, so a frame the sensor flags
            // invalid (0xA0-0xAF) still counts as a header here; IsValidFrame rejects those with
            // its own test.
            return header == Header && (status == 0x00 || (status >= 0x90 && status <= 0xAF));
        }

        public static bool IsValidFrame(byte[] data)
        {
            // Example: status 0x90, header 0x90 and heading bytes 0x28 0x23 read as 0x2328 = 9000
            // (90.00°) on a little-endian machine, below 36000, so the frame passes; a status of
            // 0xA5 fails data[0] < 0xA0.
            return data != null && data.Length == FrameLength && IsHeader(data[0], data[1]) && data[0] < 0xA0
                && BitConverter.ToUInt16(data, 8) < 36000;
        }

        public EM3000DataSentence(TimeSpan systemTime, byte[] data) : base(systemTime)
        {
            if (data == null || data.Length != FrameLength)
            {
                throw new ArgumentException("EM3000 datagram must be 10 bytes");
            }

            Status = data[0];
            // Raw values are hundredths of a degree: roll bytes 0x0A 0xFF read as signed -246,
            // which gives -2.46°.
            Roll = Angle.FromDegrees(BitConverter.ToInt16(data, 2) / 100.0);
            Pitch = Angle.FromDegrees(BitConverter.ToInt16(data, 4) / 100.0);
            // Heave arrives in centimetres, so dividing by 100 gives metres: a raw 150 becomes 1.5
            // m.
            Heave = Length.FromMetres(BitConverter.ToInt16(data, 6) / 100.0);
            Heading = Angle.FromDegrees(BitConverter.ToUInt16(data, 8) / 100.0);
        }

        public byte Status { get; }
        public Angle Roll { get; }
        public Angle Pitch { get; }
        public Length Heave { get; }
        public Angle Heading { get; }

        /// <summary>
        /// These are not read from the datagram; they hold whatever the decoder assigns after
        /// construction.
        /// </summary>
        public Angle SigmaHeading { get; set; }
        public Angle SigmaPitch { get; set; }
        public Angle SigmaRoll { get; set; }
        public Length SigmaHeave { get; set; }

        public override DataSentenceViewModel ViewModel => new EM3000DataSentenceViewModel(this);

        /// <summary>
        /// All three observations share ActualSystemTime, so heading, attitude and heave from one
        /// datagram stay time-aligned.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            return new List<Observation>
            {
                new HeadingObservation(ActualSystemTime, Heading, SigmaHeading),
                new PitchRollObservation(ActualSystemTime, Pitch, Roll, SigmaPitch, SigmaRoll),
                new HeaveObservation(ActualSystemTime, Heave, SigmaHeave)
            };
        }
    }
}
