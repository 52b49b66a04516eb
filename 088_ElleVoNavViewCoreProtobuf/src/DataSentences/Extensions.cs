/*
 * Converts each of nine observation types to and from its protobuf message, with one FromDto and
 * one ToDto extension method per pair. FromDto wraps raw message numbers in unit types, such as
 * degrees for positions and angles, metres for lengths, metres per second for speeds and seconds
 * for TimeSpans, and passes them to the type's Create method. ToDto reads the same units back out.
 * Integer second and metre fields drop fractions on the way out, and PKMSTSI ToDto writes missing
 * ages as -1.
 */
using System;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Protobuf.DataSentences {
    /// <summary>
    /// Stateless static class: each method reads only its argument, and a null message passed to
    /// FromDto fails with NullReferenceException on the first member access.
    /// </summary>
    public static class Extensions {
        /// <summary>
        /// Positions are in degrees, and depth and the three standard deviations are in metres;
        /// DepthReferece and MeasurementSource pass through as they are.
        /// </summary>
        public static PKMSLLD FromDto(this Pkmslld value) => PKMSLLD.Create(
            value.Id,
            value.PosixTime,
            Latitude.FromDegrees(value.Latitude),
            Longitude.FromDegrees(value.Longitude),
            Length.FromMetres(value.Depth),
            Length.FromMetres(value.LatitudeStdDev),
            Length.FromMetres(value.LongitudeStdDev),
            Length.FromMetres(value.DepthStdDev),
            value.DepthReferece,
            value.MeasurementSource);

        /// <summary>
        /// Reverses FromDto, reading each unit value back in the unit FromDto assumed, so a 12.5 m
        /// depth stays 12.5 in the message.
        /// </summary>
        public static Pkmslld ToDto(this PKMSLLD value) => new Pkmslld { 
            Id = value.Id,
            PosixTime = value.PosixTime,
            Latitude = value.Latitude.DecimalDegrees,
            Longitude = value.Longitude.DecimalDegrees,
            Depth = value.Depth.Metres,
            LatitudeStdDev = value.LatitudeStdDev.Metres,
            LongitudeStdDev = value.LongitudeStdDev.Metres,
            DepthStdDev = value.DepthStdDev.Metres,
            DepthReferece = value.DepthReference,
            MeasurementSource = value.MeasurementSource
        };

        /// <summary>
        /// Heading, course over ground, pitch and roll are degrees, altitude is metres, and both
        /// velocities are metres per second.
        /// </summary>
        public static PKMSAAV FromDto(this Pkmsaav value) => PKMSAAV.Create(
            value.Id,
            value.PosixTime,
            Angle.FromDegrees(value.Heading),
            Angle.FromDegrees(value.CourseOverGround),
            Angle.FromDegrees(value.Pitch),
            Angle.FromDegrees(value.Roll),
            Length.FromMetres(value.Altitude),
            Speed.FromMetersPerSecond(value.ForwardVelocity),
            Speed.FromMetersPerSecond(value.StarboardVelocity));

        /// <summary>
        /// Uses the same units as FromDto, so values round-trip without scaling.
        /// </summary>
        public static Pkmsaav ToDto(this PKMSAAV value) => new Pkmsaav { 
            Id = value.Id,
            PosixTime = value.PosixTime,
            Heading = value.Heading.DecimalDegrees,
            CourseOverGround = value.CourseOverGround.DecimalDegrees,
            Pitch = value.Pitch.DecimalDegrees,
            Roll = value.Roll.DecimalDegrees,
            Altitude = value.Altitude.Metres,
            ForwardVelocity = value.ForwardVelocity.MetresPerSecond,
            StarboardVelocity = value.StarboardVelocity.MetresPerSecond
        };

        /// <summary>
        /// RemainingDuration and RemainingDistance are integers in the message and are read as
        /// whole seconds and whole metres.
        /// </summary>
        public static PKMSCSR FromDto(this Pkmscsr value) => PKMSCSR.Create(
            value.Id,
            value.PosixTime,
            value.MissionPlanLineNumber,
            Length.FromMetres(value.DepthReference),
            Length.FromMetres(value.AltitudeReference),
            value.DepthControlMode,
            Speed.FromMetersPerSecond(value.SpeedReference),
            value.SpeedControlMode,
            Angle.FromDegrees(value.CourseReference),
            value.GuidanceControlMode,
            TimeSpan.FromSeconds(value.RemainingDuration),
            Length.FromMetres(value.RemainingDistance),
            value.MissionState,
            value.PayloadRelayStatus);

        /// <summary>
        /// The (int) casts truncate toward zero: a remaining duration of 12.9 s becomes 12, and a
        /// distance of -3.7 m becomes -3, so fractions are lost on a round trip. Without overflow
        /// checking, a double outside the int range gives an unspecified result.
        /// CourseOrHeadingReference fills CourseReference, and GuidanceMode fills
        /// GuidanceControlMode.
        /// </summary>
        public static Pkmscsr ToDto(this PKMSCSR value) => new Pkmscsr { 
            Id = value.Id,
            PosixTime = value.PosixTime,
            MissionPlanLineNumber = value.MissionPlanLineNumber,
            DepthReference = value.DepthReference.Metres,
            AltitudeReference = value.AltitudeReference.Metres,
            DepthControlMode = value.DepthControlMode,
            SpeedReference = value.SpeedReference.MetresPerSecond,
            SpeedControlMode = value.SpeedControlMode,
            CourseReference = value.CourseOrHeadingReference.DecimalDegrees,
            GuidanceControlMode = value.GuidanceMode,
            RemainingDuration = (int)value.RemainingDuration.TotalSeconds,
            RemainingDistance = (int)value.RemainingDistance.Metres,
            MissionState = value.MissionState,
            PayloadRelayStatus = value.PayloadRelayStatus
        };

        /// <summary>
        /// Origin and destination are degree pairs, and the cross-track offset is in metres.
        /// </summary>
        public static PKMSWPT FromDto(this Pkmswpt value) => PKMSWPT.Create(
            value.Id,
            value.PosixTime,
            Latitude.FromDegrees(value.OriginLatitude),
            Longitude.FromDegrees(value.OriginLongitude),
            Latitude.FromDegrees(value.DestinationLatitude),
            Longitude.FromDegrees(value.DestinationLongitude),
            Length.FromMetres(value.CrossTrackOffset));

        /// <summary>
        /// Writes the four coordinates back as decimal degrees and the offset in metres.
        /// </summary>
        public static Pkmswpt ToDto(this PKMSWPT value) => new Pkmswpt { 
            Id = value.Id,
            PosixTime = value.PosixTime,
            OriginLatitude = value.OriginLatitude.DecimalDegrees,
            OriginLongitude = value.OriginLongitude.DecimalDegrees,
            DestinationLatitude = value.DestinationLatitude.DecimalDegrees,
            DestinationLongitude = value.DestinationLongitude.DecimalDegrees,
            CrossTrackOffset = value.CrossTrackOffset.Metres
        };

        /// <summary>
        /// Status, trigger modes, rates and voltage pass through unconverted; only
        /// RemainingBatteryLife is turned from integer seconds into a TimeSpan.
        /// </summary>
        public static PKMSSUP FromDto(this Pkmssup value) => PKMSSUP.Create(
            value.Id,
            value.PosixTime,
            value.AuvStatus,
            value.MasterTriggerMode,
            value.MasterTriggerRate,
            value.SecondaryTriggerRate,
            value.SystemVoltage,
            TimeSpan.FromSeconds(value.RemainingBatteryLife));

        /// <summary>
        /// SecondaryPayloadTriggerRate fills SecondaryTriggerRate. Battery life is truncated to
        /// whole seconds, so 90.6 s is sent as 90.
        /// </summary>
        public static Pkmssup ToDto(this PKMSSUP value) => new Pkmssup { 
            Id = value.Id,
            PosixTime = value.PosixTime,
            AuvStatus = value.AuvStatus,
            MasterTriggerMode = value.MasterTriggerMode,
            MasterTriggerRate = value.MasterTriggerRate,
            SecondaryTriggerRate = value.SecondaryPayloadTriggerRate,
            SystemVoltage = value.SystemVoltage,
            RemainingBatteryLife = (int)value.RemainingBatteryLife.TotalSeconds
        };

        /// <summary>
        /// The second Create argument has no counterpart in the message and always receives
        /// string.Empty. Every age is read as seconds, including -1: this method passes
        /// TimeSpan.FromSeconds(-1), a negative one-second span, to Create rather than null.
        /// </summary>
        public static PKMSTSI FromDto(this Pkmstsi value) => PKMSTSI.Create(
            value.Id,
            value.PosixTime,
            value.OsVersion,
            string.Empty,
            TimeSpan.FromSeconds(value.HipapAge),
            TimeSpan.FromSeconds(value.AclAge),
            TimeSpan.FromSeconds(value.AdlAge),
            TimeSpan.FromSeconds(value.RflinkAge),
            TimeSpan.FromSeconds(value.SatelliteAge),
            TimeSpan.FromSeconds(value.NetworkAge),
            value.UtmZone,
            TimeSpan.FromSeconds(value.TimeRemaining));

        /// <summary>
        /// Each nullable age and the remaining mission time become -1 when absent, and otherwise
        /// whole seconds truncated toward zero; for example, a HiPapDataAge of 4.8 s is sent as 4,
        /// and a null one is sent as -1.
        /// </summary>
        public static Pkmstsi ToDto(this PKMSTSI value) => new Pkmstsi() {
            Id = value.Id,
            PosixTime = value.PosixTime,
            OsVersion = value.HuginOsVersion,
            HipapAge = value.HiPapDataAge == null ? -1 : (int)value.HiPapDataAge.Value.TotalSeconds,
            AclAge = value.AclDataAge == null ? -1 : (int)value.AclDataAge.Value.TotalSeconds,
            AdlAge = value.AdlDataAge == null ? -1 : (int)value.AdlDataAge.Value.TotalSeconds,
            RflinkAge = value.RfLinkDataAge == null ? -1 : (int)value.RfLinkDataAge.Value.TotalSeconds,
            SatelliteAge = value.SatelliteLinkDataAge == null ? -1 : (int)value.SatelliteLinkDataAge.Value.TotalSeconds,
            NetworkAge = value.ServiceLinkDataAge == null ? -1 : (int)value.ServiceLinkDataAge.Value.TotalSeconds,
            UtmZone = value.UtmZone,
            TimeRemaining = value.RemainingMissionTime == null ? -1 : (int)value.RemainingMissionTime.Value.TotalSeconds,
        };

        /// <summary>
        /// Ship name and optional info pass through, and the four hull distances are metres.
        /// </summary>
        public static PKMSOSI FromDto(this Pkmsosi value) => PKMSOSI.Create(
            value.Id,
            value.PosixTime,
            value.ShipName,
            Length.FromMetres(value.DistanceToBow),
            Length.FromMetres(value.DistanceToStern),
            Length.FromMetres(value.DistanceToPort),
            Length.FromMetres(value.DistanceToStbd),
            value.OptionalInfo);

        /// <summary>
        /// DistanceToStarboard fills DistanceToStbd, and OptionalInformation fills OptionalInfo.
        /// </summary>
        public static Pkmsosi ToDto(this PKMSOSI value) => new Pkmsosi {
            Id = value.Id,
            PosixTime = value.PosixTime,
            ShipName = value.ShipName,
            DistanceToBow = value.DistanceToBow.Metres, 
            DistanceToStern = value.DistanceToStern.Metres,
            DistanceToPort = value.DistanceToPort.Metres,
            DistanceToStbd = value.DistanceToStarboard.Metres,
            OptionalInfo = value.OptionalInformation
        };
        
        /// <summary>
        /// Position is in degrees, heading and course are angles in degrees, and speed is in metres
        /// per second.
        /// </summary>
        public static PKMSRSV FromDto(this Pkmsrsv value) => PKMSRSV.Create(
            value.Id,
            value.PosixTime,
            Latitude.FromDegrees(value.Latitude),
            Longitude.FromDegrees(value.Longitude),
            Angle.FromDegrees(value.Heading),
            Angle.FromDegrees(value.Course),
            Speed.FromMetersPerSecond(value.Speed),
            value.OptionalInfo);

        /// <summary>
        /// OptionInformation fills the message's OptionalInfo field.
        /// </summary>
        public static Pkmsrsv ToDto(this PKMSRSV value) => new Pkmsrsv {
            Id = value.Id,
            PosixTime = value.PosixTime,
            Latitude = value.Latitude.DecimalDegrees,
            Longitude = value.Longitude.DecimalDegrees,
            Heading = value.Heading.DecimalDegrees,
            Course = value.Course.DecimalDegrees,
            Speed = value.Speed.MetresPerSecond,
            OptionalInfo = value.OptionInformation
        };

        /// <summary>
        /// This message carries two timestamps, MessageTime and AcquisitionTime, in place of
        /// PosixTime, and both pass through unchanged.
        /// </summary>
        public static PKMSTGT FromDto(this Pkmstgt value) => PKMSTGT.Create(
            value.Id,
            value.MessageTime,
            value.AcquisitionTime,
            value.TargetNumber,
            Latitude.FromDegrees(value.Latitude),
            Longitude.FromDegrees(value.Longitude),
            Length.FromMetres(value.Depth),
            value.TargetName,
            value.Status,
            value.OptionalInfo);

        /// <summary>
        /// MessageTransmissionPosixTime fills MessageTime, TargetAquisitionPosixTime fills
        /// AcquisitionTime, and MessageStatus fills Status. DepthOfTarget is read in metres.
        /// </summary>
        public static Pkmstgt ToDto(this PKMSTGT value) => new Pkmstgt {
            Id = value.Id,
            MessageTime = value.MessageTransmissionPosixTime,
            AcquisitionTime = value.TargetAquisitionPosixTime,
            TargetNumber = value.TargetNumber,
            Latitude = value.Latitude.DecimalDegrees,
            Longitude = value.Longitude.DecimalDegrees,
            Depth = value.DepthOfTarget.Metres,
            TargetName = value.TargetName,
            Status = value.MessageStatus,
            OptionalInfo = value.OptionInformation
        };
    }
}
