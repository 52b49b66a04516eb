namespace ElleVo.IO.Rov.Lanbedex.Lext1.Models
{
    using System;
    using System.Data;
    using System.Globalization;
    using Common.Units;
    using Lext1.ViewModels;
    using NavViewCore.Observations;
    using NavViewCore.Observations.ViewModels;

    /// <summary>
    /// Responsible for decoding an NMEA 0183 string.
    /// </summary>
    internal class Lext1DataSentence : DataSentence
    {
        /// <summary>
        /// Each member's value is the index of that field in the split message. Reordering or
        /// inserting members changes which field is decoded.
        /// </summary>
        public enum MessageFields
        {
            /// <summary>
            /// Index 0 holds the sentence header. It is skipped during extraction.
            /// </summary>
            Header,
            DiveNumber,
            VehicleHeading,
            VehicleDepth,
            VehicleAltitude,
            VehiclePitch,
            VehicleRoll,
            FTCMHydraulicPressure,
            FTCMHydraulicTemperature,
            ATCMHydraulicPressure,
            ATCMHydraulicTemperature,
            PortMotorTemperature,
            StbdMotorTemperature,
            SeaWaterTemperature,
            PortMotorCurrent,
            StbdMotorCurrent,
            JetterDeployPosition,
            JetterDeployLoadPressure,
            PortArmWidthPosition,
            StbdArmWidthPosition,
            PortArmSideLoadPressure,
            StbdArmSideLoadPressure,
            WaterPressure,
            PortNozzleTipPosition,
            StbdNozzleTipPosition,
            GroundSpeed,
            GroundDistance,
            NetTurnsCounter,
            BurialDepthFromTSS,
            LateralDisplacementFromTSS,
            ShipHeadingFromNav,
            PenetrometerN1Factor,
            PenetrometerN2Factor,
            PenetrometerExtensionPressure,
            PenetrometerCurrentPressure,
            PenetrometerCurrentDepth,
            PenetrometerkPa1,
            PenetrometerkPa2,
            PenetrometerMaxkPa1,
            PenetrometerMaxkPa2,
            PenetrometerPositionAtMaxDepth1,
            PenetrometerPositionAtMaxDepth2,
            SurfaceControllerComms,
            /// <summary>
            /// Must stay last. Its value, 43, is the minimum field count a message needs.
            /// </summary>
            ExpectedLength
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Lext1DataSentence" /> class.
        /// </summary>
        /// <param name="systemTime">The system time when the NMEA0183 message was received.</param>
        /// <param name="fields">The NMEA0183 message fields.</param>
        public Lext1DataSentence(TimeSpan systemTime, string[] fields)
            : base(systemTime)
        {
            ExtractFields(fields);
        }

        /// <summary>
        /// Extract the sentence fields.
        /// </summary>
        /// <param name="fields">The NMEA0183 message fields.</param>
        private void ExtractFields(string[] fields)
        {
            // Shorter messages are rejected before any field is read, so every index below is in
            // range. Extra trailing fields are ignored.
            if (fields.Length < (int)MessageFields.ExpectedLength)
            {
                throw new DataException("Unexpected message");
            }

            // Each field parses on its own, so one bad or empty field gives an invalid or -1
            // reading without failing the whole sentence.
            DiveNumber = ParseInt(fields[(int)MessageFields.DiveNumber]);
            VehicleHeading = ParseAngleFromDegrees(fields[(int)MessageFields.VehicleHeading]);
            VehicleDepth = ParseLengthFromMetres(fields[(int)MessageFields.VehicleDepth]);
            VehicleAltitude = ParseLengthFromMetres(fields[(int)MessageFields.VehicleAltitude]);
            VehiclePitch = ParseAngleFromDegrees(fields[(int)MessageFields.VehiclePitch]);
            VehicleRoll = ParseAngleFromDegrees(fields[(int)MessageFields.VehicleRoll]);
            FTCMHydraulicPressure = ParsePressureFromPsi(fields[(int)MessageFields.FTCMHydraulicPressure]);
            FTCMHydraulicTemperature = ParseTemperatureFromCelsius(fields[(int)MessageFields.FTCMHydraulicTemperature]);
            ATCMHydraulicPressure = ParsePressureFromPsi(fields[(int)MessageFields.ATCMHydraulicPressure]);
            ATCMHydraulicTemperature = ParseTemperatureFromCelsius(fields[(int)MessageFields.ATCMHydraulicTemperature]);
            PortMotorTemperature = ParseTemperatureFromCelsius(fields[(int)MessageFields.PortMotorTemperature]);
            StbdMotorTemperature = ParseTemperatureFromCelsius(fields[(int)MessageFields.StbdMotorTemperature]);
            SeaWaterTemperature = ParseTemperatureFromCelsius(fields[(int)MessageFields.SeaWaterTemperature]);
            // Motor currents are kept as unitless doubles, and -1 marks a field that could not be
            // parsed.
            PortMotorCurrent = ParseDouble(fields[(int)MessageFields.PortMotorCurrent]);
            StbdMotorCurrent = ParseDouble(fields[(int)MessageFields.StbdMotorCurrent]);
            JetterDeployPosition = ParseAngleFromDegrees(fields[(int)MessageFields.JetterDeployPosition]);
            // JetterDeployLoadPressure is stored under the shorter property name
            // JetterDeployPressure.
            JetterDeployPressure = ParsePressureFromPsi(fields[(int)MessageFields.JetterDeployLoadPressure]);
            PortArmWidthPosition = ParseLengthFromMetres(fields[(int)MessageFields.PortArmWidthPosition]);
            StbdArmWidthPosition = ParseLengthFromMetres(fields[(int)MessageFields.StbdArmWidthPosition]);
            // The side-load pressure fields map to PortArmPressure and StbdArmPressure.
            PortArmPressure = ParsePressureFromPsi(fields[(int)MessageFields.PortArmSideLoadPressure]);
            StbdArmPressure = ParsePressureFromPsi(fields[(int)MessageFields.StbdArmSideLoadPressure]);
            WaterPressure = ParsePressureFromPsi(fields[(int)MessageFields.WaterPressure]);
            PortNozzleTipPosition = ParseLengthFromMetres(fields[(int)MessageFields.PortNozzleTipPosition]);
            StbdNozzleTipPosition = ParseLengthFromMetres(fields[(int)MessageFields.StbdNozzleTipPosition]);
            // Ground speed arrives in km/h and is converted through Speed.FromKilometersPerHour.
            GroundSpeed = ParseSpeedFromKmph(fields[(int)MessageFields.GroundSpeed]);
            // Ground distance arrives in kilometres, not metres as the other lengths do.
            GroundDistance = ParseLengthFromKilometres(fields[(int)MessageFields.GroundDistance]);
            // The net turns counter is parsed as an angle in degrees.
            NetTurnsCounter = ParseAngleFromDegrees(fields[(int)MessageFields.NetTurnsCounter]);
            // Burial depth and lateral displacement arrive in centimetres, unlike the other
            // lengths, which arrive in metres.
            BurialDepthFromTSS = ParseLengthFromCentimetres(fields[(int)MessageFields.BurialDepthFromTSS]);
            LateralDisplacementFromTSS = ParseLengthFromCentimetres(fields[(int)MessageFields.LateralDisplacementFromTSS]);
            ShipHeadingFromNavView = ParseAngleFromDegrees(fields[(int)MessageFields.ShipHeadingFromNav]);
            PenetrometerN1Factor = ParseInt(fields[(int)MessageFields.PenetrometerN1Factor]);
            PenetrometerN2Factor = ParseInt(fields[(int)MessageFields.PenetrometerN2Factor]);
            PenetrometerExtensionPressure = ParsePressureFromPsi(fields[(int)MessageFields.PenetrometerExtensionPressure]);
            PenetrometerCurrentPressure = ParsePressureFromPsi(fields[(int)MessageFields.PenetrometerCurrentPressure]);
            PenetrometerCurrentDepth = ParseLengthFromMetres(fields[(int)MessageFields.PenetrometerCurrentDepth]);
            // These penetrometer pressures arrive in kPa. The other pressures in the message
            // arrive in psi.
            PenetrometerKPa1 = ParsePressureFromKpa(fields[(int)MessageFields.PenetrometerkPa1]);
            PenetrometerKPa2 = ParsePressureFromKpa(fields[(int)MessageFields.PenetrometerkPa2]);
            PenetrometerMaxKPa1 = ParsePressureFromKpa(fields[(int)MessageFields.PenetrometerMaxkPa1]);
            PenetrometerMaxKPa2 = ParsePressureFromKpa(fields[(int)MessageFields.PenetrometerMaxkPa2]);
            PenetrometerPosAtMaxDepth1 = ParseLengthFromMetres(fields[(int)MessageFields.PenetrometerPositionAtMaxDepth1]);
            PenetrometerPosAtMaxDepth2 = ParseLengthFromMetres(fields[(int)MessageFields.PenetrometerPositionAtMaxDepth2]);
            // The property spelling SurfaceContollerComms differs from the enum member. Both names
            // must be kept when renaming.
            SurfaceContollerComms = ParseInt(fields[(int)MessageFields.SurfaceControllerComms]);
        }


        private int ParseInt(string value)
        {
            // -1 is the failure value, so a field that really holds -1 cannot be told apart from
            // an empty or unparseable one.
            return value.Length > 0 && int.TryParse(value, out var result) ? result : -1;
        }

        private double ParseDouble(string value)
        {
            // double.TryParse uses the invariant culture, so the decimal separator is always a
            // point, whatever the machine's regional settings.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : -1;
        }



        /// <summary>
        /// Parse the specified value as a angle (in degrees).
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The angle value. Returns Angle.Invalid if cannot parse the value.</returns>
        private Angle ParseAngleFromDegrees(string value)
        {
            // The length check lets empty fields return Invalid without calling TryParse. The
            // parsing culture is the same as for ParseDouble.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? Angle.FromDegrees(result) : Angle.Invalid;
        }

        /// <summary>
        /// Parse the specified value as a length expressed in centimetres.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The length value. Returns Length.Invalid if cannot parse the value.</returns>
        private Length ParseLengthFromCentimetres(string value)
        {
            // For example, "25" gives a length of 0.25 m.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? Length.FromCentimetres(result) : Length.Invalid;
        }

        /// <summary>
        /// Parse the specified value as a length expressed in metres.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The length value. Returns Length.Invalid if cannot parse the value.</returns>
        private Length ParseLengthFromMetres(string value)
        {
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? Length.FromMetres(result) : Length.Invalid;
        }

        /// <summary>
        /// Parse the specified value as a length expressed in Kilometres.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The length value. Returns Length.Invalid if cannot parse the value.</returns>
        private Length ParseLengthFromKilometres(string value)
        {
            // For example, "1.5" gives a length of 1500 m.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? Length.FromKilometres(result) : Length.Invalid;
        }
        /// <summary>
        /// Parse the specified value as a PSI (pounds per square inch)
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The pressure value. Returns Pressure.Invalid if cannot parse the value.</returns>
        private Pressure ParsePressureFromPsi(string value)
        {
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? Pressure.FromPoundsPerSquareInch(result) : Pressure.Invalid;
        }

        /// <summary>
        /// Parse the specified value as a KPA (kilo Pascals)
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The pressure value. Returns Pressure.Invalid if cannot parse the value.</returns>
        private Pressure ParsePressureFromKpa(string value)
        {
            // For example, "100" gives a pressure of 100 kPa.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? Pressure.FromKiloPascals(result) : Pressure.Invalid;
        }

        /// <summary>
        /// Parse the specified value as a speed expressed in metres/second.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The speed value. Returns Speed.Invalid if cannot parse the value.</returns>
        private Speed ParseSpeedFromMps(string value)
        {
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? Speed.FromMetersPerSecond(result) : Speed.Invalid;
        }

        /// <summary>
        /// Parse the specified value as a speed expressed in Km/h.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The speed value. Returns Speed.Invalid if cannot parse the value.</returns>
        private Speed ParseSpeedFromKmph(string value)
        {
            // For example, "3.6" km/h gives a speed of 1 m/s.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? Speed.FromKilometersPerHour(result) : Speed.Invalid;
        }

        /// <summary>
        /// Parse the specified value as a temperature expressed in degrees Celsius.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The temperature value. Returns Temperature.Invalid if cannot parse the value.</returns>
        private Temperature ParseTemperatureFromCelsius(string value)
        {
            // Parse failures give Temperature.Invalid, so readers must check validity rather than
            // test for zero.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result)
                       ? Temperature.FromCelcius(result) : Temperature.Invalid;
        }




        /// <summary>
        /// Gets the dive number.
        /// </summary>
        public int DiveNumber { get; private set; }
        /// <summary>
        /// Gets the vehicle heading.
        /// </summary>
        public Angle VehicleHeading { get; private set; }

        /// <summary>
        /// Gets the vehicle depth from the surface.
        /// </summary>
        public Length VehicleDepth { get; private set; }

        /// <summary>
        /// Gets the vehicle altitude from seabed.
        /// </summary>
        public Length VehicleAltitude { get; private set; }

        /// <summary>
        /// Gets the pitch relative of the vehicle or body
        /// </summary>
        public Angle VehiclePitch { get; private set; }

        /// <summary>
        /// Gets the roll relative of the vehicle or body.
        /// </summary>
        public Angle VehicleRoll { get; private set; }

        /// <summary>
        /// Gets The Fwd Track Caterpillar Motor Hydraulic Pressure.
        /// </summary>
        public Pressure FTCMHydraulicPressure { get; private set; }

        /// <summary>
        /// Gets The Fwd Track Caterpillar Motor Hydraulic Temperature.
        /// </summary>

        public Temperature FTCMHydraulicTemperature { get; private set; }

        /// <summary>
        /// Gets The Aft Track Caterpillar Motor Hydraulic Pressure.
        /// </summary>
        public Pressure ATCMHydraulicPressure { get; private set; }

        /// <summary>
        /// Gets The Aft Track Caterpillar Motor Hydraulic Temperature.
        /// </summary>
        public Temperature ATCMHydraulicTemperature { get; private set; }

        /// <summary>
        /// Gets the Port Motor Temperature.
        /// </summary>
        public Temperature PortMotorTemperature { get; private set; }

        /// <summary>
        /// Gets the Starboard Motor Temperature.
        /// </summary>
        public Temperature StbdMotorTemperature { get; private set; }

        /// <summary>
        /// Gets the seawater temperature from the external CTD sensor.
        /// </summary>
        public Temperature SeaWaterTemperature { get; private set; }

        /// <summary>
        /// Gets the Port Motor Current.
        /// </summary>
        public double PortMotorCurrent { get; private set; }

        /// <summary>
        /// Gets the Starboard Motor Current.
        /// </summary>
        public double StbdMotorCurrent { get; private set; }

        /// <summary>
        /// Gets The MPP Lance Deploy Position.
        /// </summary>
        public Angle JetterDeployPosition { get; private set; }

        /// <summary>
        /// Gets The MPP Lance Deploy Load Pressure.
        /// </summary>
        public Pressure JetterDeployPressure { get; private set; }

        /// <summary>
        /// Gets the Port Arm Width Position within the arm value range limits.
        /// </summary>
        public Length PortArmWidthPosition { get; private set; }

        /// <summary>
        /// Gets the Starboard Arm Width Position within the arm value range limits.
        /// </summary>
        public Length StbdArmWidthPosition { get; private set; }

        /// <summary>
        /// Gets the Port Arm Side Load Pressuree.
        /// </summary>
        public Pressure PortArmPressure { get; private set; }

        /// <summary>
        /// Gets the Starboard Arm Side Load Pressure.
        /// </summary>
        public Pressure StbdArmPressure { get; private set; }

        /// <summary>
        /// Gets the Water Pressure.
        /// </summary>
        public Pressure WaterPressure { get; private set; }

        /// <summary>
        /// Gets the Port Nozzle Tip Position.
        /// </summary>
        public Length PortNozzleTipPosition { get; private set; }

        /// <summary>
        /// Gets the Starboard Nozzle Tip Position.
        /// </summary>
        public Length StbdNozzleTipPosition { get; private set; }

        /// <summary>
        /// Gets the FIBER OPTIC GYRO GROUND SPEED 1 (TERRAIN MASTER)
        /// </summary>
        public Speed GroundSpeed { get; private set; }

        /// <summary>
        /// Gets the FIBER OPTIC GYRO GROUND DISTANCE 1 (TERRAIN MASTER)
        /// </summary>
        public Length GroundDistance { get; private set; }

        /// <summary>
        /// Gets  the Net Turn Counter .
        /// </summary>
        public Angle NetTurnsCounter { get; private set; }

        /// <summary>
        /// Gets  the Burial Depth From TSS From OEM
        /// </summary>
        public Length BurialDepthFromTSS { get; private set; }

        /// <summary>
        /// Gets  the Lateral Displacement from the TSS
        /// </summary>
        public Length LateralDisplacementFromTSS { get; private set; }

        /// <summary>
        /// Gets Ship Heading From Nav View.
        /// </summary>
        public Angle ShipHeadingFromNavView { get; private set; }

        /// <summary>
        /// Gets the Penetrometer unit N value one factor.
        /// </summary>
        public int PenetrometerN1Factor { get; private set; }

        /// <summary>
        /// Gets the Penetrometer unit N value two factor.
        /// </summary>
        public int PenetrometerN2Factor { get; private set; }

        /// <summary>
        /// Gets the Penetrometer Extension Pressure
        /// </summary>
        public Pressure PenetrometerExtensionPressure { get; private set; }

        /// <summary>
        /// Gets the Penetrometer Current Pressure
        /// </summary>
        public Pressure PenetrometerCurrentPressure { get; private set; }

        /// <summary>
        /// Gets the Penetrometer Current Depth
        /// </summary>
        public Length PenetrometerCurrentDepth { get; private set; }

        /// <summary>
        /// Gets the Penetrometer kPa one value.
        /// </summary>
        public Pressure PenetrometerKPa1 { get; private set; }

        /// <summary>
        /// Gets the Penetrometer kPa two  value.
        /// </summary>
        public Pressure PenetrometerKPa2 { get; private set; }

        /// <summary>
        /// Gets the Penetrometer Max kPa1 value.
        /// </summary>
        public Pressure PenetrometerMaxKPa1 { get; private set; }

        /// <summary>
        /// Gets the Penetrometer Max kPa2 value.
        /// </summary>
        public Pressure PenetrometerMaxKPa2 { get; private set; }

        /// <summary>
        /// Gets the Penetrometer Position At Max Depth1 value.
        /// </summary>
        public Length PenetrometerPosAtMaxDepth1 { get; private set; }

        /// <summary>
        /// Gets the Penetrometer Position At Max Depth2 value.
        /// </summary>
        public Length PenetrometerPosAtMaxDepth2 { get; private set; }

        /// <summary>
        /// Gets the Surface Contoller Communications.
        /// </summary>
        public int SurfaceContollerComms { get; private set; }


        /// <summary>
        /// Gets the view model associated with this sentence.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new Lext1ViewModel(this);
    }
}
