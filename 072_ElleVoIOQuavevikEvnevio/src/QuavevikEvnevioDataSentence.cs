/*
 * Parses one fixed-column ASCII reply into physical quantities, then turns the valid ones into
 * observations. The constructor reads a hex header that starts after the two leading characters.
 * It then cuts decimal fields at fixed offsets past a 12-character header, scales each field into
 * a unit type and unpacks a validity bitmask into six flags. ToObservations must run afterwards:
 * it fills the observation properties and leaves null those whose flag is false.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.IO.QuavevikEvnevio.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.QuavevikEvnevio
{
    [DataSentenceDescriptor("QuavevikEvnevio")]
    public class QuavevikEvnevioDataSentence : DataSentence
    {
        /// <summary>
        /// Throws ArgumentOutOfRangeException for messages under 100 characters; otherwise it hands
        /// the message to the parsing constructor.
        /// </summary>
        public static QuavevikEvnevioDataSentence Create(TimeSpan systemTime, string message)
        {
            if (message.Length >= 100) //default raw length
            {
                return new QuavevikEvnevioDataSentence(systemTime, message);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        private const double ProcAltitudeToMetresMult = 1.0e3; //Convert Processed Altitude to metres

        public QuavevikEvnevioDataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public QuavevikEvnevioDataSentence(TimeSpan systemTime, string message) : base(systemTime)
        {
            // Each field column below is shifted by this value. For example, pressure starts at 6
            // + 12 = 18, and depth, the furthest field, ends at index 83 + 12 + 11 - 1 = 105, so
            // this constructor needs at least 106 characters or Substring throws.
            var quavevikEvnevioHdrLength = 12;

            // The header text starts after the first two characters, which the strategy has
            // checked are "%D". Its Format field picks raw or processed altitude below.
            var hdr = new SlotReplyHeader(systemTime, message.Substring(2, SlotReplyHeader.HeaderLength));
            EvnevioFormat = hdr.Format;

            var presSubStr = message.Substring(6 + quavevikEvnevioHdrLength, 10); //7 (-2) offset after Byte Length
            var tempSubStr = message.Substring(53 + quavevikEvnevioHdrLength, 6); //53 (-2) offset after Byte Length
            var consvSubStr = message.Substring(48 + quavevikEvnevioHdrLength, 5); //48 (-2) offset after Byte Length
            var consvSpeedSubStr = message.Substring(64 + quavevikEvnevioHdrLength, 5); //64 (-2) offset after Byte Length
            var altitudeSubStr = message.Substring(69 + quavevikEvnevioHdrLength, 11); //69 (-2) offset after Byte Length
            var depthSubStr = message.Substring(83 + quavevikEvnevioHdrLength, 11); //83 (-2) offset after Byte Length
            var validitySubStr = message.Substring(80 + quavevikEvnevioHdrLength, 3); //80 (-2) offset after Byte Length

            // Each field is scaled by a fixed divisor: 0000105310 gives 1.0531 psi, -002668 gives
            // -26.68 °C and 15295 gives 1529.5 m/s. double.Parse uses the current culture and
            // throws on non-numeric text.
            var procPres = double.Parse(presSubStr); //e.g. 0000105310 countsActualPressure =  etc.
            Pressure = Pressure.FromPoundsPerSquareInch(procPres / 100000.0); //Convert physical to psi

            var procTemp = double.Parse(tempSubStr); //e.g. -002668       temperature = -u02668/100                       
            Temperature = Temperature.FromCelcius(procTemp / 100.0); //Convert physical to celcius

            var procConsv = double.Parse(consvSubStr); //e.g. 55184        conductivity = 55184/1000 S/m                   
            // The count is taken as millisiemens per metre: 55184 gives 55.184 S/m.
            Conductivity = Conductivity.FromMilliSiemensPerMetre(procConsv);

            var procConsvSpeed = double.Parse(consvSpeedSubStr); //e.g. 15295       consv_speed = 15295/10 m/s                      
            SoundVelocity = Speed.FromMetersPerSecond(procConsvSpeed / 10.0); //Convert physical to m/s

            // The raw branch converts a travel time using the SoundVelocity parsed just above, so
            // that value must be set first. Any other format reads the field as thousandths of a
            // metre.
            if (EvnevioFormat == EvnevioFormat.Raw)
            {
                TwoWayTraveltimeAltitude = GetAltTravelTime(altitudeSubStr);
                Altitude = GetRawAltitude(altitudeSubStr, SoundVelocity);
            }
            else
            {
                Altitude = GetProcAltitude(altitudeSubStr);
            }

            // The validity field is a decimal number whose binary digits are the flags, padded on
            // the left to six so that v[5] is bit 0. For example, "013" is 13, binary 1101, padded
            // 001101: Dq, altimeter and temperature are valid, while conductivity, sound velocity
            // and salinity are not.
            var v = Convert.ToString(int.Parse(validitySubStr), 2);
            while (v.Length < 6)
            {
                v = v.Insert(0, "0");
            }

            DqValid = (v[5] == '1');
            ConductivityValid = (v[4] == '1');
            AltimeterValid = (v[3] == '1');
            TemperatureValid = (v[2] == '1');
            SoundVelocityValid = (v[1] == '1');
            SalinityValid = (v[0] == '1');

            var procDepth = double.Parse(depthSubStr); //Depth converted to metres and stored as elevation
            // For example, 00000012345 divided by 1000 gives 12.345 m, which is stored through
            // Inverse as an elevation; Depth applies Inverse again to get it back.
            Elevation = Length.FromMetres(procDepth / ProcAltitudeToMetresMult).Inverse();
        }

        public override DataSentenceViewModel ViewModel => new QuavevikEvnevioDataSentenceViewModel(this);

        public Pressure Pressure { get; set; }
        public TimeSpan PressureSystemTime { get; set; }

        public Conductivity Conductivity { get; set; }

        public Temperature Temperature { get; set; }

        public Length Elevation { get; set; }
        public Length Depth => Elevation.Inverse();
        public TimeSpan ElevationSystemTime { get; set; }

        public Length Altitude { get; set; }
        public TimeSpan AltitudeSystemTime { get; set; }
        public TimeSpan? TwoWayTraveltimeAltitude { get; set; }

        public Speed SoundVelocity { get; set; }
        public TimeSpan SoundVelocitySystemTime { get; set; }

        public bool DqValid { get; set; }
        public bool ConductivityValid { get; set; }
        public bool TemperatureValid { get; set; }
        public bool SoundVelocityValid { get; set; }
        public bool AltimeterValid { get; set; }
        public bool SalinityValid { get; set; }

        public EvnevioFormat EvnevioFormat { get; private set; }

        /// <summary>
        /// The field value is doubled into 100 ns ticks, so 50000 becomes 100000 ticks, which is
        /// 0.01 s.
        /// </summary>
        private TimeSpan GetAltTravelTime(string altitudeSubString) =>
            TimeSpan.FromTicks(long.Parse(altitudeSubString) * 2L);

        /// <summary>
        /// Halves the round trip and multiplies by the sound velocity: 0.01 s / 2 × 1529.5 m/s =
        /// 7.6475 m.
        /// </summary>
        private Length GetRawAltitude(string altString, Speed soundVelocity) =>
            Length.FromMetres(GetAltTravelTime(altString).TotalSeconds / 2.0 * soundVelocity.MetresPerSecond);

        private Length GetProcAltitude(string altString) =>
            Length.FromMetres(double.Parse(altString)/ProcAltitudeToMetresMult);

        #region Observations
        public PressureObservation PressureObservation { get; private set; }
        public ElevationObservation ElevationObservation { get; private set; }
        public ConductivityObservation ConductivityObservation { get; private set; }
        public TemperatureObservation TemperatureObservation { get; private set; }
        public SpeedObservation SoundVelocityObservation { get; private set; }
        public TwoWayTravelTimeObservation TwoWayTravelTimeObservation { get; private set; }
        public ElevationObservation AltitudeObservation { get; private set; }
        public DistanceObservation AltitudeDistObs { get; private set; }


        /// <summary>
        /// Sets observation properties only for valid groups; on a fresh sentence the rest stay
        /// null, and the strategy's Publish skips them. DqValid gates both the pressure and the
        /// depth-based elevation.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            var obsList = new List<Observation>();

            if (DqValid)
            {
                PressureObservation = new PressureObservation(ActualSystemTime, Pressure);
                obsList.Add(PressureObservation);

                ElevationObservation = new ElevationObservation(ActualSystemTime, Depth.Inverse());
                obsList.Add(ElevationObservation);
            }

            if (ConductivityValid)
            {
                ConductivityObservation = new ConductivityObservation(ActualSystemTime, Conductivity);
                obsList.Add(ConductivityObservation);
            }

            if (TemperatureValid)
            {
                TemperatureObservation = new TemperatureObservation(ActualSystemTime, Temperature);
                obsList.Add(TemperatureObservation);
            }

            if (SoundVelocityValid)
            {
                SoundVelocityObservation = new SpeedObservation(ActualSystemTime, SoundVelocity);
                obsList.Add(SoundVelocityObservation);
            }

            if (AltimeterValid)
            {
                // A travel-time observation exists only in raw format, while processed altitude
                // still yields the two observations below.
                if (EvnevioFormat == EvnevioFormat.Raw && TwoWayTraveltimeAltitude.HasValue)
                {
                    TwoWayTravelTimeObservation = new TwoWayTravelTimeObservation(ActualSystemTime, TwoWayTraveltimeAltitude.Value, TimeSpan.Zero);
                    obsList.Add(TwoWayTravelTimeObservation);
                }

                AltitudeObservation = new ElevationObservation(ActualSystemTime, Altitude);
                obsList.Add(AltitudeObservation);

                AltitudeDistObs = new DistanceObservation(ActualSystemTime, Altitude);
                obsList.Add(AltitudeDistObs);
            }

            return obsList;
        }
        #endregion
    }
}
