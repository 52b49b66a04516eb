namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Common Observation source names as used in pipelay
    /// </summary>
    public static class PipelaySources
    {
        #region *** Survey/Vessel Sources ***
        /// <summary>
        /// Survey/Elevation
        /// </summary>
        public static string SurveyElevation => "Survey/Elevation";

        /// <summary>
        /// Survey/Heading
        /// </summary>
        public static string SurveyHeading => "Survey/Heading";

        /// <summary>
        /// Survey/Attitude
        /// </summary>
        public static string SurveyAttitude => "Survey/Attitude";

        /// <summary>
        /// Survey/Altitude - "Survey/Depth Sensor"
        /// </summary>
        public static string SurveyAltitude => "Survey/Altitude";

        /// <summary>
        /// Survey/Bathy
        /// </summary>
        public static string SurveyBathy => "Survey/Bathy";

        /// <summary>
        /// Survey/Seabed Elevation
        /// </summary>
        public static string SurveySeabedElevation => "Survey/Seabed Elevation";

        /// <summary>
        /// Survey/Burial
        /// </summary>
        public static string SurveyBurial => "Survey/Burial";

        /// <summary>
        /// Survey/Tension - Uses Pipe/Top Tension
        /// </summary>
        public static string SurveyTension => "Survey/Tension";

        /// <summary>
        /// Survey/Vessel Input Position - uses Vessel/Position
        /// </summary>
        public static string SurveyPositionInput => "Survey/Vessel Input Position";

        /// <summary>
        /// Survey/Vessel Working Position - uses Vessel/Position
        /// </summary>
        public static string SurveyPositionWorking => "Survey/Vessel Working Position";

        /// <summary>
        /// Survey/MRU Data
        /// </summary>
        public static string MruData => "MRU Data";

        #endregion *** Survey/Vessel Sources ***

        #region *** Vessel Sources ***
        /// <summary>
        /// Vessel/Position - StartStop/Position
        /// </summary>
        public static string VesselPosition => "Vessel/Position";

        /// <summary>
        /// Vessel/Heading - StartStop/Heading
        /// </summary>
        public static string VesselHeading => "Vessel/Heading";

        /// <summary>
        /// Vessel/Attitude - StartStop/Attitude , PART/Vessel Attitude
        /// </summary>
        public static string VesselAttitude => "Vessel/Attitude";

        /// <summary>
        /// Vessel/Draft - Vessel Pitch
        /// </summary>
        public static string VesselDraft => "Vessel/Draft";

        /// <summary>
        /// Vessel/Heave
        /// </summary>
        public static string VesselHeave => "Vessel/Heave";

        #endregion *** Vessel Sources ***

        #region *** TD Vehicle Sources ***
        /// <summary>
        /// TD Vehicle/Depth
        /// </summary>
        public static string TdVehicleDepth => "TD Vehicle/Depth";
        /// <summary>
        /// TD Vehicle/Altitude
        /// </summary>
        public static string TdVehicleAlt => "TD Vehicle/Altitude";

        /// <summary>
        /// TD Vehicle/Position
        /// </summary>
        public static string TdVehiclePosition => "TD Vehicle/Position";

        #endregion *** TD Vehicle Sources ***

        #region *** Pipe Sources ***

        /// <summary>
        /// Pipe/Payout
        /// </summary>
        public static string PipePayout => "Pipe/Payout";

        /// <summary>
        /// Pipe/Top Tension - Pipe Top Tension
        /// </summary>
        public static string PipeTopTension => "Pipe/Top Tension";

        /// <summary>
        /// Pipe/Layback
        /// </summary>
        public static string PipeLayback => "Pipe/Layback";

        #endregion *** Pipe Sources ***

        #region *** Init Wire Sources ***
        /// <summary>
        /// Initiation Wire/Position
        /// </summary>
        public static string InitWireLocation => "Initiation Wire/Position";

        /// <summary>
        /// Initiation Wire/Elevation
        /// </summary>
        public static string InitWireElevation => "Initiation Wire/Elevation";

        /// <summary>
        /// Initiation Wire/Payout
        /// </summary>
        public static string InitWirePayout => "Initiation Wire/Payout";

        #endregion *** Init Wire Sources ***

        #region *** Tower Sources ***
        /// <summary>
        /// Tower/Ramp Angle
        /// </summary>
        public static string TowerRampAngle => "Tower/Ramp Angle";

        #endregion *** *** Tower Sources ***

        #region *** Seabed Sources ***

        /// <summary>
        /// Seabed/Elevation
        /// </summary>
        public static string SeabedElevation => "Seabed/Elevation";

        #endregion *** Seabed Sources ***

        #region *** AR Wire Sources ***

        /// <summary>
        /// AR Wire/Payout
        /// </summary>
        public static string ArWirePayout => "AR Wire/Payout";

        #endregion *** AR Wire Sources ***

        #region *** Simulator Sources ****

        /// <summary>
        /// SuperimposedMotion/x - Simulator motion actuator vessel X
        /// </summary>
        public static string SuperimposedMotionX => "SuperimposedMotion/X";

        /// <summary>
        /// SuperimposedMotion/Y - Simulator motion actuator vessel Y
        /// </summary>
        public static string SuperimposedMotionY => "SuperimposedMotion/Y";
        /// <summary>
        /// SuperimposedMotion/Z - Simulator motion actuator vessel Z
        /// </summary>
        public static string SuperimposedMotionZ => "SuperimposedMotion/Z";
        /// <summary>
        /// SuperimposedMotion/Rx - Simulator motion actuator vessel Roll
        /// </summary>
        public static string SuperimposedMotionRx => "SuperimposedMotion/Rx";
        /// <summary>
        /// SuperimposedMotion/Ry - Simulator motion actuator vessel Pitch
        /// </summary>
        public static string SuperimposedMotionRy => "SuperimposedMotion/Ry";
        /// <summary>
        /// SuperimposedMotion/Rz Simulator motion actuator vessel Yaw
        /// </summary>
        public static string SuperimposedMotionRz => "SuperimposedMotion/Rz";
        #endregion *** Simulator Sources ****
    }
}
