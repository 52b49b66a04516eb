/*
 * Decodes vessel navigation records into eleven observation streams and a time sentence, attaching
 * uncertainty values from the latest stored error record when one is held. SetGroup2Data stores
 * the raw bytes of an error record. Each Decode reads those bytes if present and drops them once
 * their timestamp is more than 2 s from the vessel record's; without them, every error is Invalid.
 * Every child source is created in the constructor under the base DataSource, and Decode publishes
 * to each one in turn unless the alignment filter skips the record.
 */
using System;
using System.Buffers.Binary;
using ElleVo.NavViewCore.Observations;
using ElleVo.Geodetics;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.DataSentences;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models
{
    internal class Group1DecodeStrategy : DataSentenceStrategy
    {
        public const ushort GroupCode = 1;

        public Group1DecodeStrategy(IHaveConfig parent, ILogger logger)
            :base(parent.Id, "1-Vessel", "1-Vessel Data", typeof(TimeDataSentence))
        {
            _parent = parent;
            _logger = logger;

            // Unlike the other children, the position source is built on its own and then
            // attached; the working and WGS84 geodesy are passed in as delegates, not as values.
            geo2DDataSoruce = Geographic2DDataSource.Create(DataSource.Id, "Position", () => Geodesy.Instance.Working,
                "Working", null, () => Geodesy.Instance.WGS84);
            DataSource.AddChild(geo2DDataSoruce);
            altitudeDataSource = DataSource.AddChild<ElevationObservation>("Altitude");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Pitch-Roll");
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading");
            linearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("Linear Velocity");
            wanderAngleDataSource = DataSource.AddChild<AngleObservation>("Wander Angle");
            trackAngleDataSource = DataSource.AddChild<AngleObservation>("Track Angle");
            vslSpeedDataSource = DataSource.AddChild<SpeedObservation>("Vsl-Speed");
            angularVelocityDataSource = DataSource.AddChild<AngularVelocityObservation>("Angular Velocity");
            linearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>("Linear Acceleration");
            isAlignedDataSource = DataSource.AddChild<BooleanObservation>("Is Aligned");
        }

        public override XElement ToXElement(XName name)
        {
            return new XElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            return;
        }

        /// <summary>
        /// Set only by a Decode call that publishes, so a record skipped by the alignment filter
        /// leaves the previous value in place; it is null until the first published record.
        /// </summary>
        public TimeDataSentence LatestTimeDataSentence { get; set; }

        #region IDecodeStrategy<Packet> implementation

        public bool ThisIsMe(ReadOnlySpan<byte> data)
        {
            // Group code 1 arrives as bytes 01 00 at offset 4 of the raw record.
            var groupCode = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4));
            return groupCode == GroupCode;
        }

        public void SetGroup2Data(byte[] group2Data)
        {
            // Stores the array reference itself and neither copies nor parses it here, so later
            // writes to the same array change what the next Decode reads.
            this._group2Data = group2Data;
        }

        public bool Decode(TimeSpan systemTime, Packet packet)
        {
            var group = new Group1(packet, _parent.Config.CrsCode);
            // With OnlyPublishIfAligned set, a record short of full navigation is read (the device
            // stays alive) but nothing of it is published.
            if (_parent.Config.OnlyPublishIfAligned && group.AlignmentStatus != AlignmentStatus.FullNavigation)
                return true;
            // The message time is converted to system time, but the caller's arrival time replaces
            // it when UseMessageTime is off.
            var sysTime = TimeController.SystemFromUtc(group.Packet.MessageUtcTime);
            if (!_parent.Config.UseMessageTime) sysTime = systemTime;

            // default Group-2 errors
            var northError = Common.Units.Length.Invalid;
            var eastError = Common.Units.Length.Invalid;
            var downError = Common.Units.Length.Invalid;
            var northVelocityError = Common.Units.Speed.Invalid;
            var eastVelocityError = Common.Units.Speed.Invalid;
            var downVelocityError = Common.Units.Speed.Invalid;
            var rollError = Common.Units.Angle.Invalid;
            var pitchError = Common.Units.Angle.Invalid;
            var headingError = Common.Units.Angle.Invalid;
            var groupCombinedAreaErrorEllipse = Common.Units.Area.Invalid;

            // Without stored error bytes, every error value passed to the observations below stays
            // Invalid.
            if (_group2Data != null)
            {
                // The stored bytes are wrapped in a fresh packet on every Decode, so one stored
                // record can serve many vessel records.
                var group2 = new Group2(new Packet(_group2Data.AsSpan()));
                northError = group2.NorthError;
                eastError = group2.EastError;
                downError = group2.DownError;
                northVelocityError = group2.NorthVelocityError;
                eastVelocityError = group2.EastVelocityError;
                downVelocityError = group2.DownVelocityError;
                rollError = group2.RollError;
                pitchError = group2.PitchError;
                headingError = group2.HeadingError;

                var a = group2.ErrorEllipse.SemiMajorAxis.Metres;
                var b = group2.ErrorEllipse.SemiMinorAxis.Metres;
                var az = group2.ErrorEllipse.Azimuth.Radians;
                // Worked example: semi-major 2 m, semi-minor 1 m and azimuth 45° give (4 − 1) ×
                // 0.707 × 0.707 = 1.5 m². A circle (a = b) or an azimuth of 0° gives 0, and
                // azimuths between 90° and 180° give a negative value.
                groupCombinedAreaErrorEllipse = Common.Units.Area.FromSquareMetres((a * a - b * b) * Math.Cos(az) * Math.Sin(az));

                // if the validAge is more then 2 second then this group 2 timestamp (group2.Packet.Time.UtcTime) is too 
                // older then the group 1 timestamp (group.Packet.Time.UtcTime)
                var validAge = Math.Abs((group2.Packet.Time.UtcTime - group.Packet.Time.UtcTime).TotalSeconds);
                // The stale record's errors were already copied above, so this vessel record still
                // gets them. Later calls see Invalid errors until SetGroup2Data supplies new
                // bytes. For example, a 2.5 s gap clears the store, while a gap of exactly 2 s
                // keeps it.
                if (validAge > 2)
                    _group2Data = null;
            }

            geo2DDataSoruce.Publish(new Geographic2DObservation(sysTime, group.Geographic2D, northError, eastError, groupCombinedAreaErrorEllipse));
            altitudeDataSource.Publish(new ElevationObservation(sysTime, group.Altitude, downError));
            pitchRollDataSource.Publish(new PitchRollObservation(sysTime, group.Pitch, group.Roll, pitchError, rollError));
            headingDataSource.Publish(new HeadingObservation(sysTime, group.Heading, headingError));
            // Velocity is tagged with the Body frame, and its three errors are passed in east,
            // north, down order.
            linearVelocityDataSource.Publish(new LinearVelocityObservation(sysTime, ReferenceFrame.Body,
                group.LinearVelocity.X, group.LinearVelocity.Y, group.LinearVelocity.Z, eastVelocityError, northVelocityError, downVelocityError));
            wanderAngleDataSource.Publish(new AngleObservation(sysTime, group.WanderAngle));
            trackAngleDataSource.Publish(new AngleObservation(sysTime, group.TrackAngle));
            vslSpeedDataSource.Publish(new SpeedObservation(sysTime, group.VesselSpeed));
            angularVelocityDataSource.Publish(new AngularVelocityObservation(sysTime, ReferenceFrame.Body,
                group.AngularRateAboutTransverseAxis, group.AngularRateAboutLongitudinalAxis, group.AngularRateAboutDownAxis));
            linearAccelerationDataSource.Publish(new LinearAccelerationObservation(sysTime, ReferenceFrame.Relative,
                group.TransverseAcceleration, group.LongitudinalAcceleration, group.UpAcceleration));
            // When OnlyPublishIfAligned is set, any record that reaches this line has passed the
            // alignment filter, so this observation is then always true.
            isAlignedDataSource.Publish(new BooleanObservation(sysTime, group.AlignmentStatus == AlignmentStatus.FullNavigation));

            // The sentence is stamped with systemTime as the caller passed it, and it is kept in
            // LatestTimeDataSentence before listeners are notified.
            LatestTimeDataSentence = group.GetTimeDataSentence(systemTime);

            NotifyNewDataSentence(LatestTimeDataSentence);
            // Returns true both when the record was published and when the alignment filter
            // skipped it.
            return true;
        }
        #endregion

        #region Private Member

        private readonly IHaveConfig _parent;
        private readonly ILogger _logger;

        private readonly Geographic2DDataSource geo2DDataSoruce;
        private readonly DataSource<ElevationObservation> altitudeDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
        private readonly DataSource<AngleObservation> wanderAngleDataSource;
        private readonly DataSource<AngleObservation> trackAngleDataSource;
        private readonly DataSource<SpeedObservation> vslSpeedDataSource;
        private readonly DataSource<AngularVelocityObservation> angularVelocityDataSource;
        private readonly DataSource<LinearAccelerationObservation> linearAccelerationDataSource;
        private readonly DataSource<BooleanObservation> isAlignedDataSource;

        /// <summary>
        /// Raw bytes of the latest error record, or null when none has been set or the last one
        /// went stale.
        /// </summary>
        private byte[] _group2Data = null;

        #endregion
    }
}
