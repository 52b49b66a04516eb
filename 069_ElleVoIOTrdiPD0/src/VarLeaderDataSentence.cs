using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.TrdiPd0
{
    /// <summary>
    /// This is the Variable Leader Structure of a File Message.
    /// </summary>
    [DataSentenceDescriptorAttribute("PD0VarLeader")]
    [ObservationTypes(ObservationType.Heading |
        ObservationType.PitchRoll | ObservationType.Temperature |
        ObservationType.Elevation | ObservationType.Speed)]
    public class VarLeaderDataSentence : DataSentence
    {
        #region Public Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public VarLeaderDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            // Even with no data, the nested types are created and VMeas is an 8-byte array, so
            // none of them is null.
            RecordingTime = new DateTimeType();
            MaxTimeBetweenPings = new TimeType();
            VMeas = new Byte[8];
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public VarLeaderDataSentence(TimeSpan systemTime, byte[] byteArray, int Len)
            : base(systemTime)
        {
            RecordingTime = new DateTimeType();
            MaxTimeBetweenPings = new TimeType();
            VMeas = new Byte[8];

            // Reads fixed offsets 0 to 41 and never consults Len. TrdiPd0DataSentence passes this
            // constructor only blocks of at least 42 bytes. Two-byte fields are little-endian.
            Id = Convert.ToUInt16(byteArray[0] | (byteArray[1] << 8));
            EnsembleNumber = Convert.ToUInt16(byteArray[2] | (byteArray[3] << 8));
            RecordingTime.Year = byteArray[4];
            RecordingTime.Month = byteArray[5];
            RecordingTime.Day = byteArray[6];
            RecordingTime.Hour = byteArray[7];
            RecordingTime.Minute = byteArray[8];
            RecordingTime.Second = byteArray[9];
            RecordingTime.Sec100 = byteArray[10];
            // Byte 11 is kept raw as Spare1.
            Spare1 = byteArray[11];

            BitResult = Convert.ToUInt16(byteArray[12] | (byteArray[13] << 8));
            // Read as whole metres per second, unsigned; a raw value of 1500 gives 1500 m/s.
            SpeedOfSound = Speed.FromMetersPerSecond(Convert.ToUInt16(byteArray[14] | (byteArray[15] << 8)));
            // Stored in decimetres; a raw value of 125 gives 12.5 m.
            Depth = Length.FromMetres(Convert.ToUInt16(byteArray[16] | (byteArray[17] << 8)) / 10.0);

            // Heading is a multiple of 0.01 degrees
            Heading = Angle.FromDegrees(Convert.ToUInt16(byteArray[18] | (byteArray[19] << 8)) * 0.01);

            // Pitch is a multiple of 0.01 degrees
            Pitch = Angle.FromDegrees((Int16)(byteArray[20] | (byteArray[21] << 8)) * 0.01);

            // Roll is a multiple of 0.01 degrees
            Roll = Angle.FromDegrees((Int16)(byteArray[22] | (byteArray[23] << 8)) * 0.01);

            // Kept as the raw unsigned value without scaling.
            Salinity = Convert.ToUInt16(byteArray[24] | (byteArray[25] << 8));
            // Like pitch and roll, temperature is sign-extended through Int16 in hundredths,
            // whereas heading is read unsigned. Raw 0xFF38 (-200) gives -2.00 degrees Celsius.
            Temperature = Temperature.FromCelcius((Int16)(byteArray[26] | (byteArray[27] << 8)) * 0.01);
            MaxTimeBetweenPings.Minute = byteArray[28];
            MaxTimeBetweenPings.Second = byteArray[29];
            MaxTimeBetweenPings.Sec100 = byteArray[30];
            // Heading deviation is in whole degrees, while pitch and roll deviations are in
            // tenths; a raw value of 5 gives 0.5 degrees for pitch.
            HeadingStddev = Angle.FromDegrees(byteArray[31]);
            PitchStddev = Angle.FromDegrees(byteArray[32] * 0.1);
            RollStddev = Angle.FromDegrees(byteArray[33] * 0.1);
            // The eight VMeas bytes at offsets 34 to 41 are why a block needs at least 42 bytes.
            for (int i = 0; i < 8; i++)
            {
                VMeas[i] = byteArray[34 + i];
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the Id
        /// </summary>
        public UInt16 Id { get; protected set; }

        /// <summary>
        /// Gets the Ensemble Number
        /// </summary>
        public UInt16 EnsembleNumber { get; protected set; }

        /// <summary>
        /// Gets the Real Time Clock.
        /// </summary>
        public DateTimeType RecordingTime { get; protected set; }

        /// <summary>
        /// Gets the real time clock status.
        /// </summary>
        public byte Spare1 { get; protected set; }

        /// <summary>
        /// Gets the 2 byte bit result
        /// </summary>
        public UInt16 BitResult { get; protected set; }

        /// <summary>
        /// Gets the speed of sound.
        /// </summary>
        public Speed SpeedOfSound { get; protected set; }

        /// <summary>
        /// Gets the depth of water.
        /// </summary>
        public Length Depth { get; protected set; }

        /// <summary>
        /// Gets the heading.
        /// </summary>
        public Angle Heading { get; protected set; }

        /// <summary>
        /// Gets the pitch.
        /// </summary>
        public Angle Pitch { get; protected set; }

        /// <summary>
        /// Gets the roll.
        /// </summary>
        public Angle Roll { get; protected set; }

        /// <summary>
        /// Gets the salinity.
        /// </summary>
        public UInt16 Salinity { get; protected set; }

        /// <summary>
        /// Gets the temperature.
        /// </summary>
        public Temperature Temperature { get; protected set; }

        /// <summary>
        /// Gets the max time between pings.
        /// </summary>
        public TimeType MaxTimeBetweenPings { get; protected set; }

        /// <summary>
        /// Gets the heading standard deviation.
        /// </summary>
        public Angle HeadingStddev { get; protected set; }

        /// <summary>
        /// Gets the pitch standard deviation.
        /// </summary>
        public Angle PitchStddev { get; protected set; }

        /// <summary>
        /// Gets the roll standard deviation.
        /// </summary>
        public Angle RollStddev { get; protected set; }

        /// <summary>
        /// Gets the VMeas array.
        /// </summary>
        public byte[] VMeas { get; protected set; }

        /// <summary>
        /// Gets the view model for this datasentence.
        /// </summary>
        public override DataSentenceViewModel ViewModel
        {
            // Returns a new view model on every get.
            get { return new ElleVo.IO.TrdiPD0.ViewModels.Pd0VarLeaderDataSentenceViewModel(this); }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Convert this data sentence to a collection of observations.
        /// </summary>
        /// <returns>A <see cref="List{Observation}"/> containing the observations.</returns>
        public override System.Collections.Generic.List<Observation> ToObservations()
        {
            // Every observation is stamped with ActualSystemTime, not the instrument's
            // RecordingTime. Elevation is given as Depth.Inverse() rather than the depth itself.
            return new System.Collections.Generic.List<Observation>
            {
                new HeadingObservation(ActualSystemTime, Heading, HeadingStddev),
                new PitchRollObservation(ActualSystemTime, Pitch, Roll, PitchStddev, RollStddev),
                new SpeedObservation(ActualSystemTime, SpeedOfSound),
                new ElevationObservation(ActualSystemTime, Depth.Inverse()),
                new TemperatureObservation(ActualSystemTime, Temperature)
            };
        }

        #endregion Public Methods
    }
}
