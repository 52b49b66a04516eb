/*
 * Parses a fixed 47-byte PD4 ensemble into raw little-endian fields in the constructor, rejecting
 * short input or a bad checksum with InvalidDataException. Raw fields keep the wire values.
 * Derived properties scale them into units: hundredths of a degree to Celsius, millimetres per
 * second to metres per second and centimetres to metres, with the -32768 velocity value mapped to
 * Speed.Invalid. Observation properties wrap those values with ActualSystemTime, and AverageRange
 * combines the beam ranges. Each derived and observation property builds a new object on every
 * read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.Trdi.ViewModels;

namespace ElleVo.IO.Trdi.Models
{
    public class TrdiPd4 : DataSentence
    {

        #region Constructor

        /// <summary>
        /// Factory that forwards to the constructor, so it throws the same exceptions on short or
        /// corrupt input.
        /// </summary>
        public static TrdiPd4 Create(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            return new TrdiPd4(systemTime, buffer, offset, count);
        }

        public TrdiPd4(TimeSpan systemTime, byte[] buffer, int offset, int count)
            : base(systemTime, buffer, offset, count)
        {
            // Requires 47 bytes from offset, all inside the buffer; bytes past the 47th are
            // accepted and ignored. Example: with a 100-byte buffer and offset 60 only 40 bytes
            // remain, so count 47 fails the last test and the ensemble is rejected.
            if (offset < 0 || count < 47 || count > buffer.Length - offset)
            {
                throw new InvalidDataException("Incomplete PD4 ensemble");
            }

            // Moving offset back by one makes the indexes below 1-based byte positions: offset + 1
            // is the first ensemble byte and offset + 47 the last, which the length check
            // guarantees is in range.
            offset--;

            DvlId = buffer[offset + 1];
            DatStr = buffer[offset + 2];
            // Two-byte fields are little-endian, with the higher index shifted into the top byte.
            // Example: bytes 0x2F then 0x00 give NumByte 47.
            NumByte = (ushort)((buffer[offset + 4] << 8) | (buffer[offset + 3]));
            SysConfig = buffer[offset + 5];
            // Signed fields cast the combined int to short, so the bytes 0x00 then 0x80 become
            // -32768, the value the velocity properties treat as missing.
            XVelBtm = (short)((buffer[offset + 7] << 8) | buffer[offset + 6]);
            YVelBtm = (short)((buffer[offset + 9] << 8) | buffer[offset + 8]);
            ZVelBtm = (short)((buffer[offset + 11] << 8) | buffer[offset + 10]);
            EVelBtm = (short)((buffer[offset + 13] << 8) | buffer[offset + 12]);
            Bm1 = (ushort)((buffer[offset + 15] << 8) | buffer[offset + 14]);
            Bm2 = (ushort)((buffer[offset + 17] << 8) | buffer[offset + 16]);
            Bm3 = (ushort)((buffer[offset + 19] << 8) | buffer[offset + 18]);
            Bm4 = (ushort)((buffer[offset + 21] << 8) | buffer[offset + 20]);
            BotStat = buffer[offset + 22];
            XVelRef = (short)((buffer[offset + 24] << 8) | buffer[offset + 23]);
            YVelRef = (short)((buffer[offset + 26] << 8) | buffer[offset + 25]);
            ZVelRef = (short)((buffer[offset + 28] << 8) | buffer[offset + 27]);
            EVelRef = (short)((buffer[offset + 30] << 8) | buffer[offset + 29]);
            RefStart = (short)((buffer[offset + 32] << 8) | buffer[offset + 31]);
            RefEnd = (short)((buffer[offset + 34] << 8) | buffer[offset + 33]);
            RefStat = buffer[offset + 35];
            PingTimeHr = buffer[offset + 36];
            PingTimeMin = buffer[offset + 37];
            PingTimeSec = buffer[offset + 38];
            PingTimeMs = buffer[offset + 39];
            Bit = (ushort)((buffer[offset + 41] << 8) | buffer[offset + 40]);
            SpdSnd = (ushort)((buffer[offset + 43] << 8) | buffer[offset + 42]);
            Temp = (short)((buffer[offset + 45] << 8) | buffer[offset + 44]);
            CheckSum = (ushort)((buffer[offset + 47] << 8) | buffer[offset + 46]);

            // validate message
            int ttemp = 0;
            // Sums bytes 0 to 44, starting at the first ensemble byte. Bytes 45 and 46
            // hold the checksum itself.
            for (int i = 0; i < 45; i++)
            {
                ttemp = ttemp + buffer[offset + 1 + i];
            }
            // The sum is at most 45 × 255 = 11475, so % 65536 leaves it unchanged; any mismatch
            // with the stored checksum rejects the whole ensemble after the fields have already
            // been read.
            if (CheckSum != (ttemp % 65536))
            {
                throw new InvalidDataException("Invalid checksum");
            }


        }

        #endregion
        #region Properties

        public Temperature WaterTemperature
        {
            // Temp is in hundredths of a degree, so a Temp of 1525 gives 15.25 °C.
            get { return Temperature.FromCelcius(Temp / 100d); }
        }
        public Speed SoundSpeed
        {
            // SpdSnd is taken as metres per second with no scaling, so 1500 gives 1500 m/s.
            get { return Speed.FromMetersPerSecond(SpdSnd); }
        }
        public Speed XBottomVelocity
        {
            get
            {
                // -32768 (short.MinValue) marks a missing velocity; any other value is millimetres
                // per second, so -250 gives -0.25 m/s. The Y, Z and E properties below follow the
                // same rule.
                if (XVelBtm == -32768)
                {
                    return Speed.Invalid;
                }
                return Speed.FromMetersPerSecond(XVelBtm / 1000d);
            }
        }

        public Speed YBottomVelocity
        {
            get
            {
                if (YVelBtm == -32768)
                {
                    return Speed.Invalid;
                }
                return Speed.FromMetersPerSecond(YVelBtm / 1000d);
            }
        }


        public Speed ZBottomVelocity
        {
            get
            {
                if (ZVelBtm == -32768)
                {
                    return Speed.Invalid;
                }
                return Speed.FromMetersPerSecond(ZVelBtm / 1000d);
            }
        }


        public Speed EBottomVelocity
        {
            get
            {
                if (EVelBtm == -32768)
                {
                    return Speed.Invalid;
                }
                return Speed.FromMetersPerSecond(EVelBtm / 1000d);
            }
        }

        public Length Beam1Range
        {
            // Beam ranges are in centimetres, so a Bm1 of 1234 gives 12.34 m; being unsigned, they
            // are never negative.
            get { return Length.FromMetres(Bm1 / 100d); }
        }




        public Length Beam2Range
        {
            get { return Length.FromMetres(Bm2 / 100d); }
        }


        public Length Beam3Range
        {
            get { return Length.FromMetres(Bm3 / 100d); }
        }


        public Length Beam4Range
        {
            get { return Length.FromMetres(Bm4 / 100d); }
        }


        public override DataSentenceViewModel ViewModel
        {
            // A new view model wrapping this sentence is built on every read.
            get { return new TRdiPd4ViewModel(this); }
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Raw values exactly as read from the ensemble, unscaled; the unit-bearing properties
        /// above are derived from them.
        /// </summary>
        public byte DvlId { get; }
        public byte DatStr { get; }

        public ushort NumByte { get; }

        public byte SysConfig { get; }

        public short XVelBtm { get; }

        public short YVelBtm { get; }

        public short ZVelBtm { get; }

        public short EVelBtm { get; }

        public ushort Bm1 { get; }

        public ushort Bm2 { get; }

        public ushort Bm3 { get; }

        public ushort Bm4 { get; }

        public byte BotStat { get; }

        public short XVelRef { get; }

        public short YVelRef { get; }

        public short ZVelRef { get; }

        public short EVelRef { get; }

        public short RefStart { get; }

        public short RefEnd { get; }

        public byte RefStat { get; }

        public byte PingTimeHr { get; }

        public byte PingTimeMin { get; }

        public byte PingTimeSec { get; }

        public byte PingTimeMs { get; }

        public ushort Bit { get; }

        public ushort SpdSnd { get; }

        public short Temp { get; }

        public ushort CheckSum { get; }


        #endregion
        #region Public Observations

        public TemperatureObservation WaterTemperatureObservation
        {
            // Each observation is created fresh per read and stamped with ActualSystemTime from
            // the base, not with a time built from the PingTime bytes.
            get { return new TemperatureObservation(ActualSystemTime, WaterTemperature); }
        }

        public SpeedObservation SoundVelocityObservation
        {
            get { return new SpeedObservation(ActualSystemTime, SoundSpeed); }
        }

        public VelocityHorizontalObservation VelocityHorizontalObservation
        {
            get { return new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.World, XBottomVelocity, YBottomVelocity, EBottomVelocity, EBottomVelocity); }
        }

        public VelocityVerticalObservation VelocityVerticalObservation
        {
            get { return new VelocityVerticalObservation(ActualSystemTime, ZBottomVelocity); }
        }

        /// <summary>
        /// Average range to good beam.
        /// </summary>
        public Length AverageRange
        {
            get
            {
                // Collects only ranges that are valid and above zero, so a beam reporting 0 is
                // left out rather than pulling the mean down. Example: ranges of 10, 0, 12 and 14
                // m average 10, 12 and 14, giving 12 m.
                List<double> rangeList = new List<double>();

                if (Beam1Range.IsValid)
                {
                    if (Beam1Range.Metres > 0)
                    {
                        rangeList.Add(Beam1Range.Metres);
                    }

                }

                if (Beam2Range.IsValid)
                {
                    if (Beam2Range.Metres > 0)
                    {
                        rangeList.Add(Beam2Range.Metres);
                    }
                }

                if (Beam3Range.IsValid)
                {
                    if (Beam3Range.Metres > 0)
                    {
                        rangeList.Add(Beam3Range.Metres);
                    }
                }

                if (Beam4Range.IsValid)
                {
                    if (Beam4Range.Metres > 0)
                    {
                        rangeList.Add(Beam4Range.Metres);
                    }
                }

                if (rangeList.Any())
                {
                    return Length.FromMetres(rangeList.Average());
                }

                // With no usable beam the result is Length.Invalid rather than zero.
                return Length.Invalid;
            }
        }


        #endregion
    }
}
