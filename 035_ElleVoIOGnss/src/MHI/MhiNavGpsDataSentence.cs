/*
 * Decodes one MHI-NAV frame into typed navigation values: time, position, velocity, set and drift,
 * compass attitude and rates, own-ship speed and distance, water depth, wind, two-minute wind
 * averages and rudder angles. The constructor reads everything up front by handing the whole byte
 * array and either a fixed byte offset or a FieldOffsets constant to MhiNavHelpers. VerifyChecksum
 * is a separate static check that works on the raw frame and does not need an instance. ViewModel
 * wraps the decoded sentence for display.
 */
using System;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Gnss.MHI
{
    /// <summary>
    /// Represents a MHI-NAV GPS sentence 
    /// </summary>
    internal class MhiNavGpsDataSentence : DataSentence
    {
        /// <summary>
        /// Order matters only where one value feeds another: Location is built from LatDeg and
        /// LonDeg, and the steering angles take RudderType. Those lines must stay after the values
        /// they read.
        /// </summary>
        public MhiNavGpsDataSentence(TimeSpan     systemTime,
                                     byte[]       data) : base(systemTime, data)
        {
            Mode = MhiNavHelpers.GetMode(data);
            TimeStatus = MhiNavHelpers.GetTimeStatus(data);
            TimeCoordinationStatus = MhiNavHelpers.GetTimeCoordinationStatus(data);
            TimeSettingStatus = MhiNavHelpers.GetTimeSettingStatus(data);
            // UTC and local time are read from two separate fields, at offsets 8 and 17, rather
            // than one being derived from the other.
            SentenceUtcTime = MhiNavHelpers.ToDateTime(data, 8, DateTimeKind.Utc);
            SentenceLocalTime = MhiNavHelpers.ToDateTime(data, 17, DateTimeKind.Local);

            TimeOfPositionStata = MhiNavHelpers.GetTimeOfPositionData(data);
            PositionDataStatus = MhiNavHelpers.GetStatus(data);
            LatDeg = MhiNavHelpers.ToLatitude(data, 31);
            LonDeg = MhiNavHelpers.ToLongitude(data, 36);
            Location = new Geographic2D(LatDeg, LonDeg, Geodetics.Geodesy.Instance.WGS84.CrsCode);

            VelocityDataStatus = MhiNavHelpers.GetVelocityDataStatus(data);
            // The three velocity components sit three bytes apart, at 42, 45 and 48.
            NorthVelocity = MhiNavHelpers.ToVelocity(data, 42);
            EastVelocity = MhiNavHelpers.ToVelocity(data, 45);
            VerticalVelocity = MhiNavHelpers.ToVelocity(data, 48);

            SetAndDriftStatus = MhiNavHelpers.GetSetAndDriftDataStatus(data);
            Drift = MhiNavHelpers.ToDrift(data, 51);
            Set = MhiNavHelpers.ToSet(data, 53);

            TimeOfCompassData = MhiNavHelpers.GetTimeOfCompassData(data);
            GyroSelected = MhiNavHelpers.GetGyroSelection(data);
            CompassDataStatus = MhiNavHelpers.GetCompassDataStatus(data);
            // Heading, pitch and roll are read from fields three bytes apart, at 62, 65 and 68.
            // Heading is read unsigned and normalized positive, while pitch and roll are read
            // signed.
            var angle = MhiNavHelpers.To23UnsignedAngle(data, 62);
            Heading = angle.NormalizePositive();
            angle = MhiNavHelpers.To23SignedAngle(data, 65);
            // Pitch and roll have their sign flipped with Inverse before normalizing. PitchRate
            // and RollRate below get the same flip, so each angle and its rate share one sign
            // convention, whereas heading and YawRate keep the sign from the frame.
            angle = angle.Inverse();
            Pitch = angle.Normalize();
            angle = MhiNavHelpers.To23SignedAngle(data, 68);
            angle = angle.Inverse();
            Roll = angle.Normalize();
            YawRate = MhiNavHelpers.ToAngleRate(data, 71);
            PitchRate = MhiNavHelpers.ToAngleRate(data, 74).Inverse();
            RollRate = MhiNavHelpers.ToAngleRate(data, 77).Inverse();

            // Speed at 82 and distance at 84 are two bytes apart; water depth follows at 89.
            ShipSpeed = MhiNavHelpers.ToOwnShipSpeed(data, 82);
            Distance = MhiNavHelpers.ToDistance(data, 84);

            WaterDepthDataStatus = MhiNavHelpers.GetWaterDepthDataStatus(data);
            this.WaterDepthUpdateStatus = MhiNavHelpers.GetUpdateStatus(data, FieldOffsets.WaterDepthUpdateStatus);
            WaterDepth = MhiNavHelpers.ToWaterDepth(data, 89);

            this.OwnshipSpeedDataStatus = MhiNavHelpers.GetOwnshipSpeedDataStatus(data);
            this.OwnshipSpeedUpdateStatus = MhiNavHelpers.GetUpdateStatus(data, FieldOffsets.OwnShipSpeedUpdateStatus);
            this.RelativeWindUpdateStatus = MhiNavHelpers.GetUpdateStatus(data, FieldOffsets.RelativeWindUpdateStatus);

            // In the frame, true wind comes first (direction 95, speed 97) and relative wind after
            // it (99, 101); the assignment order here does not follow the byte order.
            TrueWindDataStatus = MhiNavHelpers.GetWindDataStatus(data, FieldOffsets.TrueWindDataStatus);
            TrueWindUpdateStatus = MhiNavHelpers.GetUpdateStatus(data, FieldOffsets.TrueWindUpdateStatus);
            RelativeWindDataStatus = MhiNavHelpers.GetWindDataStatus(data, FieldOffsets.RelativeWindDataStatus);
            RelativeWindDirection = MhiNavHelpers.ToWindDirection(data, 99);
            RelativeWindSpeed = MhiNavHelpers.ToWindSpeed(data, 101);
            TrueWindDirection = MhiNavHelpers.ToWindDirection(data, 95);
            TrueWindSpeed = MhiNavHelpers.ToWindSpeed(data, 97);

            // The twelve two-minute wind values are read at two-byte steps from 103 to 125. The
            // order is true direction, its clockwise and counter-clockwise peaks, then true speed
            // with max and min, then the same six for relative wind.
            TwoMinuteAverageOfWindTrueDirection = MhiNavHelpers.ToWindDirection(data, 103);
            TwoMinuteAverageOfWindTrueDirectionCwPeak = MhiNavHelpers.ToWindDirection(data, 105);
            TwoMinuteAverageOfWindTrueDirectionCCwPeak = MhiNavHelpers.ToWindDirection(data, 107);
            TwoMinuteAverageOfWindTrueSpeed = MhiNavHelpers.ToWindSpeed(data, 109);
            TwoMinuteAverageOfWindTrueSpeedMax = MhiNavHelpers.ToWindSpeed(data, 111);
            TwoMinuteAverageOfWindTrueSpeedMin = MhiNavHelpers.ToWindSpeed(data, 113);
            TwoMinuteAverageOfWindRelativeDirection = MhiNavHelpers.ToWindDirection(data, 115);
            TwoMinuteAverageOfWindRelativeDirectionCwPeak = MhiNavHelpers.ToWindDirection(data, 117);
            TwoMinuteAverageOfWindRelativeDirectionCCwPeak = MhiNavHelpers.ToWindDirection(data, 119);
            TwoMinuteAverageOfWindRelativeSpeed = MhiNavHelpers.ToWindSpeed(data, 121);
            TwoMinuteAverageOfWindRelativeSpeedMax = MhiNavHelpers.ToWindSpeed(data, 123);
            TwoMinuteAverageOfWindRelativeSpeedMin = MhiNavHelpers.ToWindSpeed(data, 125);

            // RudderType is read before the steering angles because GetRightAngle and GetLeftAngle
            // take it as an argument.
            RudderType = MhiNavHelpers.GetRudderType(data, FieldOffsets.RudderType);
            RightRudderAngleDataStatus = MhiNavHelpers.GetDataStatus(data, FieldOffsets.RightRudderAngleDataStatus);
            RightRudderAngleUpdateStatus = MhiNavHelpers.GetUpdateStatus(data, FieldOffsets.RightRudderAngleUpdateStatus);
            LeftRudderAngleDataStatus = MhiNavHelpers.GetDataStatus(data, FieldOffsets.LeftRudderAngleDataStatus);
            LeftRudderAngleUpdateStatus = MhiNavHelpers.GetUpdateStatus(data, FieldOffsets.LeftRudderAngleUpdateStatus);

            this.RightSteeringAngle = MhiNavHelpers.GetRightAngle(data, this.RudderType);
            this.LeftSteeringAngle = MhiNavHelpers.GetLeftAngle(data, this.RudderType);
        }

        /// <summary>
        /// A new view model is created on every read of this property.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new ViewModels.MhiDataSentenceViewModel(this);

        /// <summary>
        /// Adds the 139 data bytes after the four SOH bytes (indexes 4 to 142) as an int and
        /// compares the low eight bits with the byte at index 147; the end-marker bytes are not
        /// summed. For example, data bytes summing to 0x1234 pass only if that byte is 0x34. Input
        /// shorter than 148 bytes returns false, and longer input is still checked against index
        /// 147.
        /// </summary>
        public static bool VerifyChecksum(byte[] data)
        {
            if (data.Length < MhiNavDataTransport.MessageLength)
            {
                return false;
            }
            var sum = data.Skip(MhiNavDataTransport.SOHLength).Take(MhiNavDataTransport.DataLength).Aggregate(0, (current, b) => current + b);
            return (sum & 0xFF) == data[MhiNavDataTransport.MessageLength - 1];
        }

        public Mode Mode { get; }
        public TimeStatus TimeStatus { get; }
        public TimeCoordinationStatus TimeCoordinationStatus { get; }
        public TimeSettingStatus TimeSettingStatus { get; }
        public DateTime SentenceUtcTime { get; }
        public DateTime SentenceLocalTime { get; }

        public double TimeOfPositionStata { get; }
        public PositionDataStatus PositionDataStatus { get; }
        public Latitude LatDeg { get; }
        public Longitude LonDeg { get; }
        public Geographic2D Location { get; }

        public double TimeOfCompassData { get; }
        public GyroSelected GyroSelected { get; }
        public CompassValueSelected CompassDataStatus { get; }
        public Angle Heading { get; }
        public Angle Pitch { get; }
        public Angle Roll { get; }
        public AngularVelocity YawRate { get; }
        public AngularVelocity PitchRate { get; }
        public AngularVelocity RollRate { get; }
        public Speed ShipSpeed { get; }
        public VelocityDataStatus VelocityDataStatus { get; }
        public Speed NorthVelocity { get; }
        public Speed EastVelocity { get; }
        public Speed VerticalVelocity { get; }
        public WaterDepthDataStatus WaterDepthDataStatus { get; }
        public UpdateStatus WaterDepthUpdateStatus { get; }
        public Length WaterDepth { get; }
        public Length Distance { get; }

        public OwnshipSpeedDataStatus OwnshipSpeedDataStatus { get; }
        public UpdateStatus OwnshipSpeedUpdateStatus { get; }
        public WindDataStatus TrueWindDataStatus { get; }
        public UpdateStatus TrueWindUpdateStatus { get; }
        public WindDataStatus RelativeWindDataStatus { get; }
        public UpdateStatus RelativeWindUpdateStatus { get; }
        public Angle RelativeWindDirection { get; }
        public Speed RelativeWindSpeed { get; }
        public Angle TrueWindDirection { get; }
        public Speed TrueWindSpeed { get; }
        public SetAndDriftDataStatus SetAndDriftStatus { get; }
        public Speed Drift { get; }
        public Angle Set { get; }

        public RudderType RudderType { get; }
        /// <summary>
        /// From here on the properties have public setters, so the rudder and two-minute wind
        /// values can be replaced after construction; the ones above are fixed once the constructor
        /// runs.
        /// </summary>
        public UpdateStatus LeftRudderAngleUpdateStatus { get; set; }
        public DataStatus LeftRudderAngleDataStatus { get; set; }
        public UpdateStatus RightRudderAngleUpdateStatus { get; set; }
        public DataStatus RightRudderAngleDataStatus { get; set; }

        public Angle LeftSteeringAngle { get; set; }
        public Angle RightSteeringAngle { get; set; }

        public Speed TwoMinuteAverageOfWindRelativeSpeedMin { get; set; }
        public Speed TwoMinuteAverageOfWindRelativeSpeedMax { get; set; }
        public Speed TwoMinuteAverageOfWindRelativeSpeed { get; set; }
        public Angle TwoMinuteAverageOfWindRelativeDirectionCCwPeak { get; set; }
        public Angle TwoMinuteAverageOfWindRelativeDirectionCwPeak { get; set; }
        public Angle TwoMinuteAverageOfWindRelativeDirection { get; set; }
        public Speed TwoMinuteAverageOfWindTrueSpeedMin { get; set; }
        public Speed TwoMinuteAverageOfWindTrueSpeedMax { get; set; }
        public Speed TwoMinuteAverageOfWindTrueSpeed { get; set; }
        public Angle TwoMinuteAverageOfWindTrueDirectionCCwPeak { get; set; }
        public Angle TwoMinuteAverageOfWindTrueDirectionCwPeak { get; set; }
        public Angle TwoMinuteAverageOfWindTrueDirection { get; set; }
    }
}
