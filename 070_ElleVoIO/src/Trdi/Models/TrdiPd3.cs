/*
 * Parses one PD3 binary record into raw fields, exposes them as scaled, flag-checked units, and
 * turns the valid ones into observations. The constructor runs Decode, which reads little-endian
 * values at fixed byte positions. Properties check bits of dataToFollow and otherData and the
 * -32768 no-data value before scaling. ToObservations calls those properties and keeps only valid
 * results, all stamped with ActualSystemTime.
 */
namespace ElleVo.IO.Trdi.Models
{
    using System;
    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using ElleVo.IO.Trdi.ViewModels;
    using System.Collections.Generic;

    [DataSentenceDescriptor("PD3")]
    [ObservationTypes(ObservationType.Heading | ObservationType.PitchRoll | ObservationType.Temperature | ObservationType.VelocityHorizontal | ObservationType.VelocityVertical | ObservationType.Distance)]
    public class TrdiPd3 : DataSentence
    {
        /// <summary>
        /// Raw wire values as decoded; velocities are signed thousandths of a metre per second and
        /// ranges hundredths of a metre, as the properties below scale them.
        /// </summary>
        public byte dvlId;
        public byte dataToFollow;
        public ushort numByte;
        public byte sysConfig;
        public short xVelBtm;
        public short yVelBtm;
        public short zVelBtm;
        public ushort bm1;
        public ushort bm2;
        public ushort bm3;
        public ushort bm4;
        public ushort avgBm;
        public short xVelWat;
        public short yVelWat;
        public short zVelWat;
        public byte otherData;
        public byte pingTimeHr;
        public byte pingTimeMin;
        public byte pingTimeSec;
        public byte pingTimeMs;
        public ushort hdg;
        public short pitch;
        public short roll;
        public short temp;
        public ushort bit;
        public ushort checkSum;

        public static TrdiPd3 Create(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            return new TrdiPd3(systemTime, buffer, offset, count);
        }

        public TrdiPd3(TimeSpan systemTime, byte[] buffer, int offset, int count)
            : base(systemTime, buffer, offset, count)
        {
            Decode(systemTime, buffer, offset, count);
        }

        /// <summary>
        /// Reads each value from a fixed position counted from 1 at the record's first byte; a
        /// buffer with fewer bytes than the highest position read throws IndexOutOfRangeException.
        /// Decode is public and overwrites each field it reads, so calling it again replaces the
        /// earlier values.
        /// </summary>
        public void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // After the decrement, position n in the code is buffer[original offset + n - 1]; for
            // offset 10, dvlId comes from buffer[10] and checkSum from buffer[65] (low) and
            // buffer[66] (high).
            offset--;               // Offset so it maps into BMM

            dvlId = buffer[offset + 1];
            dataToFollow = buffer[offset + 2];
            // Two-byte values are little-endian, with the higher position as the high byte: bytes
            // 0x18 then 0xFC give 0xFC18, which the short cast turns into -1000, i.e. -1.0 m/s
            // once scaled.
            xVelBtm = (short)((buffer[offset + 4] << 8) | buffer[offset + 3]);
            yVelBtm = (short)((buffer[offset + 6] << 8) | buffer[offset + 5]);
            zVelBtm = (short)((buffer[offset + 8] << 8) | buffer[offset + 7]);
            xVelWat = (short)((buffer[offset + 10] << 8) | buffer[offset + 9]);
            yVelWat = (short)((buffer[offset + 12] << 8) | buffer[offset + 11]);
            zVelWat = (short)((buffer[offset + 14] << 8) | buffer[offset + 13]);
            bm1 = (ushort)((buffer[offset + 16] << 8) | buffer[offset + 15]);
            bm2 = (ushort)((buffer[offset + 18] << 8) | buffer[offset + 17]);
            bm3 = (ushort)((buffer[offset + 20] << 8) | buffer[offset + 19]);
            bm4 = (ushort)((buffer[offset + 22] << 8) | buffer[offset + 21]);
            avgBm = (ushort)((buffer[offset + 24] << 8) | buffer[offset + 23]);
            // Positions 25 to 40 are not read; the block from 41 holds the presence flags, ping
            // time, attitude, temperature and checksum.
            otherData = buffer[offset + 41];
            pingTimeHr = buffer[offset + 42];
            pingTimeMin = buffer[offset + 43];
            pingTimeSec = buffer[offset + 44];
            pingTimeMs = buffer[offset + 45];
            hdg = (ushort)((buffer[offset + 47] << 8) | buffer[offset + 46]);
            pitch = (short)((buffer[offset + 49] << 8) | buffer[offset + 48]);
            roll = (short)((buffer[offset + 51] << 8) | buffer[offset + 50]);
            temp = (short)((buffer[offset + 53] << 8) | buffer[offset + 52]);
            bit = (ushort)((buffer[offset + 55] << 8) | buffer[offset + 54]);
            checkSum = (ushort)((buffer[offset + 57] << 8) | buffer[offset + 56]);
        }

        /// <summary>
        /// Bit 0 of dataToFollow clear means ship-referenced data; ToObservations uses this to pick
        /// the Body or World frame for horizontal velocity.
        /// </summary>
        public bool IsShipReference => (dataToFollow & 0x01) == 0;

        /// <summary>
        /// Set only when bit 0 of otherData is set; the four bytes become hours, minutes, seconds
        /// and milliseconds of a TimeSpan with zero days. Observation timestamps use
        /// ActualSystemTime, not this value.
        /// </summary>
        public TimeSpan? Time
        {
            get
            {
                if ((otherData & 0x01) == 0x01)
                    return new TimeSpan(0, pingTimeHr, pingTimeMin, pingTimeSec, pingTimeMs);
                else
                    return null;
            }
        }

        /// <summary>
        /// Bit 1 of otherData gates heading; the unsigned value is in hundredths of a degree, so
        /// 9000 gives 90.00°.
        /// </summary>
        public Angle Heading
        {
            get
            {
                if ((otherData & 0x02) == 0x02)
                    return Angle.FromDegrees(hdg / 100.0);
                else
                    return Angle.Invalid;
            }
        }

        /// <summary>
        /// Bit 2 gates pitch, and Roll below uses bit 3; both are signed hundredths of a degree, so
        /// -250 gives -2.5°.
        /// </summary>
        public Angle Pitch
        {
            get
            {
                if ((otherData & 0x04) == 0x04)
                    return Angle.FromDegrees(pitch / 100.0);
                else
                    return Angle.Invalid;
            }
        }

        public Angle Roll
        {
            get
            {
                if ((otherData & 0x08) == 0x08)
                    return Angle.FromDegrees(roll / 100.0);
                else
                    return Angle.Invalid;
            }
        }

        /// <summary>
        /// Bit 4 gates temperature; NaN marks absence, which ToObservations tests with
        /// double.IsNaN. A raw 2150 gives 21.5.
        /// </summary>
        public double Temperature
        {
            get
            {
                if ((otherData & 0x10) == 0x10)
                    return temp / 100.0;
                else
                    return double.NaN;
            }
        }

        /// <summary>
        /// -32768 (0x8000) is the no-data value for every velocity; horizontal bottom velocity
        /// checks only that value, with no dataToFollow bit.
        /// </summary>
        public Speed XBottomVelocity
        {
            get
            {
                if (xVelBtm == -32768)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(xVelBtm / 1000.0);
            }
        }

        public Speed YBottomVelocity
        {
            get
            {
                if (yVelBtm == -32768)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(yVelBtm / 1000.0);
            }
        }

        /// <summary>
        /// Vertical bottom velocity also needs bit 1 of dataToFollow.
        /// </summary>
        public Speed ZBottomVelocity
        {
            get
            {
                if ((dataToFollow & 0x02) != 0x02 || zVelBtm == -32768)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(zVelBtm / 1000.0);
            }
        }

        /// <summary>
        /// Water velocities need bit 2 of dataToFollow, and ZWaterVelocity needs bits 1 and 2 both.
        /// None of the water velocities feeds ToObservations.
        /// </summary>
        public Speed XWaterVelocity
        {
            get
            {
                if ((dataToFollow & 0x04) != 0x04 || xVelWat == -32768)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(xVelWat / 1000.0);
            }
        }

        public Speed YWaterVelocity
        {
            get
            {
                if ((dataToFollow & 0x04) != 0x04 || yVelWat == -32768)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(yVelWat / 1000.0);
            }
        }

        public Speed ZWaterVelocity
        {
            get
            {
                if ((dataToFollow & 0x02) != 0x02 || (dataToFollow & 0x04)!=0x04 || zVelWat == -32768)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(zVelWat / 1000.0);
            }
        }

        /// <summary>
        /// The per-beam ranges share bit 3 of dataToFollow; values are unsigned hundredths of a
        /// metre, so 1250 gives 12.5 m, and zero comes back as a valid 0 m.
        /// </summary>
        public Length Beam1Range
        {
            get
            {
                if ((dataToFollow & 0x08) != 0x08)
                    return Length.Invalid;
                else
                    return Length.FromMetres(bm1 / 100.0);
            }
        }

        public Length Beam2Range
        {
            get
            {
                if ((dataToFollow & 0x08) != 0x08)
                    return Length.Invalid;
                else
                    return Length.FromMetres(bm2 / 100.0);
            }
        }

        public Length Beam3Range
        {
            get
            {
                if ((dataToFollow & 0x08) != 0x08)
                    return Length.Invalid;
                else
                    return Length.FromMetres(bm3 / 100.0);
            }
        }

        public Length Beam4Range
        {
            get
            {
                if ((dataToFollow & 0x08) != 0x08)
                    return Length.Invalid;
                else
                    return Length.FromMetres(bm4 / 100.0);
            }
        }

        /// <summary>
        /// Average range has its own bit 4, so it can be valid while the per-beam ranges are not;
        /// it is the only range passed to ToObservations.
        /// </summary>
        public Length BeamAvgRange
        {
            get
            {
                if ((dataToFollow & 0x10) != 0x10)
                    return Length.Invalid;
                else
                    return Length.FromMetres(avgBm / 100.0);
            }
        }

        /// <summary>
        /// A new view model is built on each access.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new TRdiPd3ViewModel(this);


        /// <summary>
        /// Builds at most six observations, in the order temperature, horizontal velocity, vertical
        /// velocity, distance, heading, pitch/roll. Any whose inputs are invalid is left out, so
        /// the list may be empty.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            var obsList = new List<Observation>();

            if (!double.IsNaN(Temperature))
            {
                var temp = new TemperatureObservation(ActualSystemTime, new Temperature(Temperature, TemperatureUnit.DEGC));
                obsList.Add(temp);
            }

            // Horizontal velocity needs both X and Y valid; the frame is Body for ship-referenced
            // data and World otherwise.
            if (XBottomVelocity.IsValid)
            {
                if (YBottomVelocity.IsValid)
                {
                    var velHorz = new VelocityHorizontalObservation(ActualSystemTime, IsShipReference ? ReferenceFrame.Body : ReferenceFrame.World, XBottomVelocity, YBottomVelocity);
                    obsList.Add(velHorz);
                }
            }
            if (ZBottomVelocity.IsValid)
            {
                var velVert = new VelocityVerticalObservation(ActualSystemTime, ZBottomVelocity);
                obsList.Add(velVert);
            }

            if (BeamAvgRange.IsValid)
            {
                var dist = new DistanceObservation(ActualSystemTime, BeamAvgRange);
                obsList.Add(dist);
            }

            if (Heading.IsValid)
            {
                var hdg = new HeadingObservation(ActualSystemTime, Heading);
                obsList.Add(hdg);
            }

            // Pitch and roll are added together, only when both are valid.
            if (Pitch.IsValid)
            {
                if (Roll.IsValid)
                {
                    var pitchRoll = new PitchRollObservation(ActualSystemTime, Pitch, Roll);
                    obsList.Add(pitchRoll);
                }
            }

            return obsList;
        }
    }
}
