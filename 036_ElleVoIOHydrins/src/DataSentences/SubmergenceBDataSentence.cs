namespace ElleVo.IO.Hydrins.DataSentences
{
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Time;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using ElleVo.IO.Hydrins.ViewModels;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Subergence group B NMEA sentence.
    /// </summary>
    [DataSentenceDescriptorAttribute("--XSE")]
    public class SubmergenceBDataSentence : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// The message header.
        /// </summary>
        private const string MessageHeader = "$PIXSE";

        /// <summary>
        /// Enumerates the possible data fields in group B.
        /// </summary>
        private enum SubBFields
        {
            Header = 0,
            MessageType = 1,
        }

        /// <summary>
        /// Enumerates the possible sub-message types.
        /// </summary>
        public enum SubBMsgType
        {
            GP1,
            GP2,
            GP3,
            Unknown,

            /// <summary>
            /// The $PIXSE group that starts an aggregate: group 1, which carries its UTC time.
            /// </summary>
            PIXSE_SubBmsg = GP1,
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        public SubmergenceBDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            // All three groups start undecoded, so IsDecoded stays false until one sentence of
            // each group has been decoded into this instance.
            this.SubBGp1Message = new SubmergenceGp1Message();
            this.SubBGp2Message = new SubmergenceGp2Message();
            this.SubBGp3Message = new SubmergenceGp3Message();
        }

        #region Properties
        /// <summary>
        /// Gets or sets the Submergence GP1 message.
        /// </summary>
        public SubmergenceGp1Message SubBGp1Message { get; set; }

        /// <summary>
        /// Gets or sets the Submergence GP2 message.
        /// </summary>
        public SubmergenceGp2Message SubBGp2Message { get; set; }

        /// <summary>
        /// Gets or sets the Submergence GP3 message.
        /// </summary>
        public SubmergenceGp3Message SubBGp3Message { get; set; }

        /// <summary>
        /// Gets the date and time of the message in UTC.
        /// </summary>
        public DateTime MessageUtc
        {
            get
            {
                // Without group 1 there is no time, so DateTime.MinValue is returned rather than a
                // date built from a zero time of day.
                if (!this.SubBGp1Message.IsDecoded)
                {
                    return DateTime.MinValue;
                }

                // Only the time of day comes from the sentence; the date is supplied by
                // TimeController.
                return TimeController.UtcDateTimeFromUtcTimeOfDay(this.SubBGp1Message.UtcTime);
            }
        }

        /// <summary>
        /// Gets the time from midnight UTC in a 24 hour clock.
        /// </summary>
        public TimeSpan UtcTimeOfDay
        {
            get
            {
                // Returns zero rather than the default UtcTime when group 1 has not been decoded,
                // so callers cannot tell midnight from missing time.
                if (!this.SubBGp1Message.IsDecoded)
                {
                    return TimeSpan.Zero;
                }

                return this.SubBGp1Message.UtcTime;
            }
        }

        /// <inheritdoc/>
        public bool IsDecoded
        {
            get
            {
                // True only when one sentence of each of the three groups has been decoded into
                // this instance; order of arrival does not matter.
                return this.SubBGp1Message.IsDecoded
                    && this.SubBGp2Message.IsDecoded
                    && this.SubBGp3Message.IsDecoded;
            }
        }
        #endregion Properties

        /// <inheritdoc/>
        public override DataSentenceViewModel ViewModel
        {
            get
            {
                // A new view model is built on every read, so callers holding one do not see later
                // replacements.
                return new SubmergenceBDataSentenceViewModel(this);
            }
        }

        /// <summary>
        /// Decodes the specified split data into this instance.
        /// <para>NOTE: Assumes that the check sum validation has succeeded.</para>
        /// </summary>
        /// <param name="split">The split.</param>
        /// <param name="data">The original data as a byte array.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">Message split array too short.</exception>
        /// <exception cref="System.ArgumentException">message header is not $PIXSE</exception>
        public void Decode(string[] split, byte[] data)
        {
            // check message type
            if (SubmergenceGp1Message.IsGp1(split))
            {
                // Each group decodes into its own message object, so a later sentence of the same
                // group overwrites the earlier values.
                this.SubBGp1Message.Decode(split);
            }
            else if (SubmergenceGp2Message.IsGp2(split))
            {
                this.SubBGp2Message.Decode(split);
            }
            else if (SubmergenceGp3Message.IsGp3(split))
            {
                this.SubBGp3Message.Decode(split);
            }

            // Raw bytes are appended even when the message type matched no group, so Data can hold
            // sentences that decoded nothing.
            this.AppendData(data);
        }

        /// <summary>
        /// Appends the specified data to the data field.
        /// </summary>
        /// <param name="data">The original data as a byte array.</param>
        public void AppendData(byte[] data)
        {
            // The first call keeps the caller's array itself rather than a copy.
            if (this.Data == null)
            {
                this.Data = data;
                return;
            }

            // A null buffer after the first is ignored; a null first buffer leaves Data null, so
            // the next call takes that branch again.
            if (data != null)
            {
                // combine the existing with the new
                byte[] combined = new byte[this.Data.Length + data.Length];

                // Existing bytes go first and new bytes after, keeping the sentences in arrival
                // order, for example 40 bytes then 38 bytes give one 78-byte array.
                Buffer.BlockCopy(this.Data, 0, combined, 0, this.Data.Length);
                Buffer.BlockCopy(data, 0, combined, this.Data.Length, data.Length);

                this.Data = combined;
            }
        }

        /// <summary>
        /// Determines whether [is this message] [the specified split].
        /// </summary>
        /// <param name="split">The split.</param>
        /// <returns>
        ///   Type of submergence B data sentence.
        /// </returns>
        public static SubBMsgType IsMessageType(string[] split)
        {
            // The exact header is required here, while the group decoders accept any header ending
            // in "XSE"; split must hold at least two items or the type checks throw.
            if (!split[0].Equals(MessageHeader))
            {
                return SubBMsgType.Unknown;
            }

            // Groups are tested in order 1, 2, 3; the type strings differ, so at most one can
            // match.
            if (SubmergenceGp1Message.IsGp1(split))
            {
                return SubBMsgType.GP1;
            }

            if (SubmergenceGp2Message.IsGp2(split))
            {
                return SubBMsgType.GP2;
            }

            if (SubmergenceGp3Message.IsGp3(split))
            {
                return SubBMsgType.GP3;
            }

            return SubBMsgType.Unknown;
        }

        #region Observations
        /// <summary>
        /// Gets the Lat Lon observation.
        /// </summary>
        /// <value>
        /// Lat Lon observation.
        /// </value>
        public Geographic2DObservation Geographic2DObservation { get; private set; }

        /// <summary>
        /// Gets the range to bottom observation.
        /// </summary>
        /// <value>
        /// The range to bottom observation.
        /// </value>
        public ElevationObservation RangeToBottomObservation { get; private set; }

        /// <summary>
        /// Gets the distance from sea surface observation.
        /// </summary>
        /// <value>
        /// The distance from sea surface observation.
        /// </value>
        public ElevationObservation DistanceFromSeaSurfaceObservation { get; private set; }

        /// <summary>
        /// Gets or sets the world linear velocity observation.
        /// </summary>
        /// <value>
        /// The world linear velocity observation.
        /// </value>
        public LinearVelocityObservation WorldLinearVelocityObservation { get; set; }

        /// <summary>
        /// Gets or sets the ship linear velocity observation.
        /// </summary>
        /// <value>
        /// The ship linear velocity observation.
        /// </value>
        public LinearVelocityObservation ShipLinearVelocityObservation { get; set; }

        /// <summary>
        /// Gets the speed through water observation.
        /// </summary>
        /// <value>
        /// The speed through water observation.
        /// </value>
        public SpeedObservation SpeedThroughWaterObservation { get; private set; }

        /// <summary>
        /// Gets the heading observation.
        /// </summary>
        /// <value>
        /// The heading observation.
        /// </value>
        public HeadingObservation HeadingObservation { get; private set; }

        /// <summary>
        /// Gets the pitch roll observation.
        /// </summary>
        /// <value>
        /// The pitch roll observation.
        /// </value>
        public PitchRollObservation PitchRollObservation { get; private set; }

        /// <summary>
        /// Gets the linear acceleration observation.
        /// </summary>
        /// <value>
        /// The linear acceleration observation.
        /// </value>
        public LinearAccelerationObservation ShipLinearAccelerationObservation { get; private set; }

        /// <summary>
        /// Gets the angular velocity observation.
        /// </summary>
        /// <value>
        /// The angular velocity observation.
        /// </value>
        public AngularVelocityObservation ShipAngularVelocityObservation { get; private set; }

        /// <inheritdoc/>
        public override List<Observation> ToObservations()
        {
            List<Observation> observations = new List<Observation>();

            // Position needs both latitude and longitude valid; the standard deviations come from
            // group 2 and keep their Invalid defaults if group 2 has not arrived.
            if (this.SubBGp1Message.Latitude.IsValid)
            {
                if (this.SubBGp1Message.Longitude.IsValid)
                {
                    Geographic2D position = new Geographic2D(this.SubBGp1Message.Latitude, this.SubBGp1Message.Longitude);

                    // Observation properties are only overwritten when valid, so an earlier
                    // observation survives a call in which the value became invalid, while the
                    // returned list omits it.
                    this.Geographic2DObservation = new Geographic2DObservation(
                        this.ActualSystemTime,
                        position,
                        this.SubBGp2Message.LatitudeStdDev,
                        this.SubBGp2Message.LongitudeStdDev);

                    observations.Add(this.Geographic2DObservation);
                }
            }

            if (this.SubBGp1Message.RangeToBottom.IsValid)
            {
                // Range to bottom and altitude both become ElevationObservation; only the property
                // they are stored in tells them apart.
                this.RangeToBottomObservation = new ElevationObservation(
                        this.ActualSystemTime,
                        this.SubBGp1Message.RangeToBottom,
                        this.SubBGp2Message.RangeToBottomStdDev);

                observations.Add(this.RangeToBottomObservation);
            }

            if (this.SubBGp1Message.Altitude.IsValid)
            {
                this.DistanceFromSeaSurfaceObservation = new ElevationObservation(
                        this.ActualSystemTime,
                        this.SubBGp1Message.Altitude,
                        this.SubBGp2Message.AltitudeStdDev);

                observations.Add(this.DistanceFromSeaSurfaceObservation);
            }

            // Vertical speed is not checked, so a world velocity can carry an invalid vertical
            // component.
            if (this.SubBGp1Message.EastSpeed.IsValid)
            {
                if (this.SubBGp1Message.NorthSpeed.IsValid)
                {
                    this.WorldLinearVelocityObservation = new LinearVelocityObservation(
                            this.ActualSystemTime,
                            ReferenceFrame.World,
                            this.SubBGp1Message.EastSpeed,
                            this.SubBGp1Message.NorthSpeed,
                            this.SubBGp1Message.VerticalSpeed,
                            this.SubBGp2Message.EastSpeedStdDev,
                            this.SubBGp2Message.NorthSpeedStdDev,
                            this.SubBGp2Message.VerticalSpeedStdDev);

                    observations.Add(this.WorldLinearVelocityObservation);
                }
            }

            if (this.SubBGp1Message.Xv2TransverseVelocity.IsValid)
            {
                if (this.SubBGp1Message.Xv1LongitudinalVelocity.IsValid)
                {
                    // The transverse speed goes first and the longitudinal second, matching the
                    // east-then-north order of the world frame; vertical speed is shared with the
                    // world observation.
                    this.ShipLinearVelocityObservation = new LinearVelocityObservation(
                        this.ActualSystemTime,
                        ReferenceFrame.Ship,
                        this.SubBGp1Message.Xv2TransverseVelocity,
                        this.SubBGp1Message.Xv1LongitudinalVelocity,
                        this.SubBGp1Message.VerticalSpeed,
                        this.SubBGp2Message.Xv2TransverseVelocityStdDev,
                        this.SubBGp2Message.Xv1LongitudinalVelocityStdDev,
                        this.SubBGp2Message.VerticalSpeedStdDev);

                    observations.Add(this.ShipLinearVelocityObservation);
                }
            }

            if (this.SubBGp1Message.SpeedThruWater.IsValid)
            {
                this.SpeedThroughWaterObservation = new SpeedObservation(
                        this.ActualSystemTime,
                        this.SubBGp1Message.SpeedThruWater,
                        this.SubBGp2Message.SpeedThruWaterStdDev);

                observations.Add(this.SpeedThroughWaterObservation);
            }

            if (this.SubBGp1Message.Heading.IsValid)
            {
                this.HeadingObservation = new HeadingObservation(
                    this.ActualSystemTime,
                    this.SubBGp1Message.Heading,
                    this.SubBGp2Message.HeadingStdDev);

                observations.Add(this.HeadingObservation);
            }

            if (this.SubBGp1Message.Pitch.IsValid)
            {
                if (this.SubBGp1Message.Roll.IsValid)
                {
                    // Pitch is inverted before use, so the observation's pitch sign is opposite to
                    // the sentence's.
                    this.PitchRollObservation = new PitchRollObservation(
                            this.ActualSystemTime,
                            this.SubBGp1Message.Pitch.Inverse(),
                            this.SubBGp1Message.Roll,
                            this.SubBGp2Message.PitchStdDev,
                            this.SubBGp2Message.RollStdDev);

                    observations.Add(this.PitchRollObservation);
                }
            }

            if (this.SubBGp3Message.HeadingRate.IsValid)
            {
                if (this.SubBGp3Message.PitchRate.IsValid)
                {
                    if (this.SubBGp3Message.RollRate.IsValid)
                    {
                        // Pitch rate is inverted to match the pitch sign flip above; group 3 has
                        // no standard deviations, so none are passed.
                        this.ShipAngularVelocityObservation = new AngularVelocityObservation(
                            this.ActualSystemTime,
                            ReferenceFrame.Ship,
                            this.SubBGp3Message.PitchRate.Inverse(),
                            this.SubBGp3Message.RollRate,
                            this.SubBGp3Message.HeadingRate);

                        observations.Add(this.ShipAngularVelocityObservation);
                    }
                }
            }

            if (this.SubBGp3Message.Xv2TransAcceleration.IsValid)
            {
                if (this.SubBGp3Message.Xv1LongAcceleration.IsValid)
                {
                    if (this.SubBGp3Message.Xv3VertAcceleration.IsValid)
                    {
                        // Transverse acceleration is passed first, as with the ship velocity, so
                        // both ship-frame vectors use the same axis order.
                        this.ShipLinearAccelerationObservation = new LinearAccelerationObservation(
                            this.ActualSystemTime,
                            ReferenceFrame.Ship,
                            this.SubBGp3Message.Xv2TransAcceleration,
                            this.SubBGp3Message.Xv1LongAcceleration,
                            this.SubBGp3Message.Xv3VertAcceleration);

                        observations.Add(this.ShipLinearAccelerationObservation);
                    }
                }
            }

            return observations;
        }
        #endregion Observations
    }
}
