/*
 * Decodes the variable-leader section of a PD0 ensemble, the per-ensemble timestamp, attitude,
 * depth, temperature and self-test values, from a byte array whose index 0 is the section's first
 * byte. It also turns the sensor readings into observations. The parsing constructor reads fixed
 * positions, low byte first, and scales raw integers into unit types. ToObservations then stamps
 * each reading with the sentence's system time.
 */
using ElleVo.Common.Units;
using ElleVo.IO.Trdi.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.Trdi.Models
{
    [DataSentenceDescriptor("PD0VarLeader"), ObservationTypes(ObservationType.Heading | ObservationType.PitchRoll | ObservationType.Speed | ObservationType.Elevation | ObservationType.Temperature)]
    public class VarLeaderDataSentence : DataSentence
    {
        /// <summary>
        /// Allocates the timestamp, ping-interval and eight-byte holders so they are not null; all
        /// readings keep their defaults.
        /// </summary>
        public VarLeaderDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            RecordingTime = new DateTimeType();
            MaxTimeBetweenPings = new TimeType();
            VMeas = new byte[8];
        }

        /// <summary>
        /// Reads indices 0 to 41, so byteArray needs at least 42 bytes or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        public VarLeaderDataSentence(TimeSpan systemTime, byte[] byteArray, int Len) : base(systemTime)
        {
            RecordingTime = new DateTimeType();
            MaxTimeBetweenPings = new TimeType();
            VMeas = new byte[8];
            ID = Convert.ToUInt16(byteArray[0] | byteArray[1] << 8);
            EnsembleNumber = Convert.ToUInt16(byteArray[2] | byteArray[3] << 8);
            // The year byte is an offset to which DateTimeType adds 2000.
            RecordingTime.Year = byteArray[4];
            RecordingTime.Month = byteArray[5];
            RecordingTime.Day = byteArray[6];
            RecordingTime.Hour = byteArray[7];
            RecordingTime.Minute = byteArray[8];
            RecordingTime.Second = byteArray[9];
            RecordingTime.Sec100 = byteArray[10];
            Spare1 = byteArray[11];
            BITResult = Convert.ToUInt16(byteArray[12] | byteArray[13] << 8);
            // Speed of sound is in whole m/s. Depth on the next line is in tenths of a metre, so a
            // raw 100 gives 10.0 m.
            SpeedOfSound = Speed.FromMetersPerSecond(Convert.ToUInt16(byteArray[14] | byteArray[15] << 8));
            Depth = Length.FromMetres(Convert.ToUInt16(byteArray[16] | byteArray[17] << 8) / 10d);
            // Heading is unsigned hundredths of a degree, so 0x28,0x23 gives 9000, that is 90.00°.
            // Pitch, roll and temperature are cast to Int16, so raw values above 0x7FFF go
            // negative: 0x18,0xFC gives -1000, that is -10.00°.
            Heading = Angle.FromDegrees(Convert.ToUInt16(byteArray[18] | byteArray[19] << 8) * 0.01);
            Pitch = Angle.FromDegrees((Int16)(byteArray[20] | byteArray[21] << 8) * .01);
            Roll = Angle.FromDegrees((Int16)(byteArray[22] | byteArray[23] << 8) * .01);
            Salinity = Convert.ToUInt16(byteArray[24] | byteArray[25] << 8);
            Temperature = Temperature.FromCelcius((Int16)(byteArray[26] | byteArray[27] << 8) * .01);
            MaxTimeBetweenPings.Minute = byteArray[28];
            MaxTimeBetweenPings.Second = byteArray[29];
            MaxTimeBetweenPings.Sec100 = byteArray[30];
            // Heading deviation is in whole degrees, pitch and roll deviations in tenths of a degree.
            HeadingStddev = Angle.FromDegrees(byteArray[31]);
            PitchStddev = Angle.FromDegrees(byteArray[32] * 0.1);
            RollStddev = Angle.FromDegrees(byteArray[33] * 0.1);
            // Bytes 34-41 are kept raw.
            for (int i = 0; i < 8; i++)
            {
                VMeas[i] = byteArray[34 + i];
            }
        }

        #region Properties

        public UInt16 ID { get; protected set; }

        public UInt16 EnsembleNumber { get; protected set; }

        public DateTimeType RecordingTime { get; protected set; }

        public byte Spare1 { get; protected set; }

        public UInt16 BITResult { get; protected set; }

        public Speed SpeedOfSound { get; protected set; }

        public Length Depth { get; protected set; }

        public Angle Heading { get; protected set; }

        public Angle Pitch { get; protected set; }

        public Angle Roll { get; protected set; }

        public UInt16 Salinity { get; protected set; }

        public Temperature Temperature { get; protected set; }

        public TimeType MaxTimeBetweenPings { get; protected set; }

        public Angle HeadingStddev { get; protected set; }

        public Angle PitchStddev { get; protected set; }

        public Angle RollStddev { get; protected set; }

        public byte[] VMeas { get; protected set; }

        #endregion

        #region Methods

        public override DataSentenceViewModel ViewModel => new Pd0VarLeaderDataSentenceViewModel(this);
        /// <summary>
        /// Builds one observation for each type named in the class attribute, all stamped with
        /// ActualSystemTime. The speed observation carries the speed of sound, and the elevation
        /// uses Depth.Inverse() instead of the depth itself.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            return new List<Observation>
            {
                new HeadingObservation(ActualSystemTime, Heading, HeadingStddev),
                new PitchRollObservation(ActualSystemTime, Pitch, Roll, PitchStddev, RollStddev),
                new SpeedObservation(ActualSystemTime, SpeedOfSound),
                new ElevationObservation(ActualSystemTime, Depth.Inverse()),
                new TemperatureObservation(ActualSystemTime, Temperature)
            };
        }
        #endregion
    }
}
