/*
 * Presents one LEXT1 data sentence as read-only, formatted text properties for a property-grid
 * style display. The constructor hands the sentence to the DataSentenceViewModel base. Update
 * swaps in a newer sentence only when it is a Lext1DataSentence. Every display property reads
 * through the private Lext1DataSentence accessor at the moment it is called, so nothing is cached
 * and values reflect the most recently stored sentence. The System.ComponentModel attributes set
 * each row's group (Category), label (DisplayName), tooltip (Description) and visibility
 * (Browsable), independently of the #region blocks used to arrange the source.
 */
using System.ComponentModel;

using ElleVo.Common.Helpers;
using ElleVo.IO.Rov.Lanbedex.Lext1.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;


namespace ElleVo.IO.Rov.Lanbedex.Lext1.ViewModels
{
    /// <summary>
    /// The class-level DisplayName is the label a TypeDescriptor-based display shows for this
    /// object, and it matches the string that Name returns.
    /// </summary>
    [DisplayName("LEXT1")]
    class Lext1ViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// No extra state is held here; all displayed data lives in the sentence stored by the base
        /// constructor, whose second argument is passed as null.
        /// </summary>
        public Lext1ViewModel(Lext1DataSentence lext1DataSentence) : base(lext1DataSentence, null)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            // The pattern match checks the runtime type and binds the cast in one step. A sentence
            // of another type, or null, fails the test and leaves the current sentence in place,
            // so the display keeps showing the last LEXT1 values.
            if(dataSentence is Lext1DataSentence lext1DataSentence)   
            {
                DataSentence = lext1DataSentence;   
            }
        }

        /// <summary>
        /// Browsable(false) hides Name from the property grid, so the fixed identifier does not
        /// appear as a row among the measurement fields.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {   
            get
            {           
                return "LEXT1";
            }
        }

        /// <summary>
        /// The as cast yields null instead of throwing when DataSentence holds some other type;
        /// every getter below reads its members off this result.
        /// </summary>
        Lext1DataSentence Lext1DataSentence 
        { 
            get 
            { 
                return DataSentence as Lext1DataSentence; 
            } 
        }

        #region GENERAL

        [Category("General")]
        [DisplayName("Dive Number")]
        [Description("Dive identifying number")]
        public string DiveNumber
        {
            get
            {
                // ToString is called with no format, so the dive number appears exactly as its own
                // type renders it.
                return Lext1DataSentence.DiveNumber.ToString();
            }
        }

        [Category("General")]
        [DisplayName("Net Turns Counter")]
        [Description("Net Turns Counter")]
        public string NetTurnsCounter
        {
            get
            {
                // string.Format without a provider uses the current culture. F0 rounds to a whole
                // number, so 359.6 DecimalDegrees becomes "360", then a space and the degree sign.
                return string.Format("{0:F0} {1}", Lext1DataSentence.NetTurnsCounter.DecimalDegrees, '\u00B0');
            }
        }

        [Category("General")]
        [DisplayName("Ship Heading")]
        [Description("Ship heading from NavView")]
        public string ShipHeadingFromNavView
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.ShipHeadingFromNavView.DecimalDegrees, '\u00B0');
            }
        }


        [Category("General")]
        [DisplayName("Surface Contoller Comms")]
        [Description("Surface contoller comms (1=on, 0=off)")]
        public string SurfaceContollerComms
        {
            get
            {
                // F0 prints the comms flag with no decimals, so the 1/0 convention in the
                // description appears as a bare digit.
                return string.Format("{0:F0}", Lext1DataSentence.SurfaceContollerComms);
            }
        }

        #endregion

        #region VEHICLE

        [Category("Vehicle")]
        [DisplayName("Heading")]
        [Description("Vehicle heading")]
        public string VehicleHeading
        {
            get
            {
                // Unlike NetTurnsCounter and ShipHeadingFromNavView, this format has no space
                // before the degree sign, so 123.4 gives "123°".
                return string.Format("{0:F0}{1}", Lext1DataSentence.VehicleHeading.DecimalDegrees, '\u00B0');
            }
        }


        [Category("Vehicle")]
        [DisplayName("Depth")]
        [Description("Vehicle depth")]
        public string VehicleDepth
        {
            get
            {
                // F2 gives centimetre resolution on a metre value, so 45.678 becomes "45.68 m".
                // The unit string supplies its own leading space.
                return string.Format("{0:F2}{1}", Lext1DataSentence.VehicleDepth.Metres, " m");
            }
        }


        [Category("Vehicle")]
        [DisplayName("Altitude")]
        [Description("Vehicle altitude")]
        public string VehicleAltitude
        {
            get
            {
                return string.Format("{0:F2}{1}", Lext1DataSentence.VehicleAltitude.Metres, " m");
            }
        }


        /// <summary>
        /// Category "Vehicle Movement" gives GroundSpeed and GroundDistance their own group in the
        /// grid even though they sit in the VEHICLE region, because grouping follows Category and
        /// not #region.
        /// </summary>
        [Category("Vehicle Movement")]
        [DisplayName("Ground Speed")]
        [Description("Ground speed")]
        public string GroundSpeed
        {
            get
            {
                // The speed is converted to kilometres per hour before formatting, and F3 keeps
                // three decimals, so 1.23456 becomes "1.235".
                return string.Format("{0:F3} {1}", Lext1DataSentence.GroundSpeed.ToKilometersPerHour().Value, " kph");
            }
        }

        [Category("Vehicle Movement")]
        [DisplayName("Ground Distance")]
        [Description("Ground distance")]
        public string GroundDistance
        {
            get
            {
                // Three decimals of kilometres give metre resolution, so 0.4567 becomes "0.457".
                return string.Format("{0:F3} {1}", Lext1DataSentence.GroundDistance.Kilometres, "km");
            }
        }

        [Category("Vehicle")]
        [DisplayName("Pitch")]
        [Description("Vehicle pitsh")]
        public string VehiclePitch
        {
            get
            {
                // Pitch and roll use F1 where the headings use F0, so -2.36 becomes "-2.4°".
                return string.Format("{0:F1}{1}", Lext1DataSentence.VehiclePitch.DecimalDegrees, '\u00B0');
            }
        }


        [Category("Vehicle")]
        [DisplayName("Roll")]
        [Description("Vehicle roll")]
        public string VehicleRoll
        {
            get
            {
                return string.Format("{0:F1}{1}", Lext1DataSentence.VehicleRoll.DecimalDegrees, '\u00B0');
            }
        }

        #endregion
        #region HYDRAULICS

        [Category("Hydraulics")]
        [DisplayName("FTCM Pressure")]
        [Description("FTCM hydraulic pressure")]
        public string FTCMHydraulicPressure
        {
            get
            {
                // The pressure is read in pounds per square inch and rounded to whole units, so
                // 2999.7 becomes "3000".
                return string.Format("{0:F0} {1}", Lext1DataSentence.FTCMHydraulicPressure.PoundsPerSquareInch, " psi");
            }
        }


        [Category("Hydraulics")]
        [DisplayName("FTCM Temperature")]
        [Description("FTCM hydraulic temperature")]
        public string FTCMHydraulicTemperature
        {
            get
            {
                // The temperature is read through the member spelled Celcius and rounded to whole
                // degrees, so 41.7 becomes "42".
                return string.Format("{0:F0} {1}", Lext1DataSentence.FTCMHydraulicTemperature.Celcius, "°C");
            }
        }

        [Category("Hydraulics")]
        [DisplayName("ATCM Pressure")]
        [Description("ATCM hydraulic pressure")]
        public string ATCMHydraulicPressure
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.ATCMHydraulicPressure.PoundsPerSquareInch, " psi");
            }
        }

        [Category("Hydraulics")]
        [DisplayName("ATCM Temperature")]
        [Description("ATCM hydraulic temperature")]
        public string ATCMHydraulicTemperature
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.ATCMHydraulicTemperature.Celcius, "°C");
            }
        }

        #endregion
        #region MOTORS

        [Category("Motors")]
        [DisplayName("Port Temperature")]
        [Description("Port motor temperature")]
        public string PortMotorTemperature
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.PortMotorTemperature.Celcius, "°C");
            }
        }

        [Category("Motors")]
        [DisplayName("Stbd Temperature")]
        [Description("Stbd motor temperature")]
        public string StbdMotorTemperature
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.StbdMotorTemperature.Celcius, "°C");
            }
        }

        /// <summary>
        /// Category "Sea Water" lifts this row out of the Motors group it sits beside in the
        /// source. WaterPressure, further down in the ARM region, joins the same group.
        /// </summary>
        [Category("Sea Water")]
        [DisplayName("Temperature")]
        [Description("Sea water temperature")]
        public string SeaWaterTemperature
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.SeaWaterTemperature.Celcius, "°C");
            }
        }

        [Category("Motors")]
        [DisplayName("Port Current")]
        [Description("Port motor current")]
        public string PortMotorCurrent
        {
            get
            {
                // The current is formatted as a raw value with no unit conversion, and F1 keeps
                // one decimal, so 12.34 becomes "12.3".
                return string.Format("{0:F1} {1}", Lext1DataSentence.PortMotorCurrent, " amps");
            }
        }


        [Category("Motors")]
        [DisplayName("Stbd Current")]
        [Description("Stbd motor current")]
        public string StbdMotorCurrent
        {
            get
            {
                return string.Format("{0:F1} {1}", Lext1DataSentence.StbdMotorCurrent, " amps");
            }
        }

        #endregion
        #region JETTER

        [Category("Jetter")]
        [DisplayName("Jetter Deploy Position")]
        [Description("Jetter deploy position")]
        public string JetterDeployPosition
        {
            get
            {
                // The jetter deploy position is an angle, shown in whole degrees like the
                // headings.
                return string.Format("{0:F0} {1}", Lext1DataSentence.JetterDeployPosition.DecimalDegrees, '\u00B0');
            }
        }


        [Category("Jetter")]
        [DisplayName("Jetter Deploy Pressure")]
        [Description("Jetter deploy pressure")]
        public string JetterDeployPressure
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.JetterDeployPressure.PoundsPerSquareInch, " psi");
            }
        }

        #endregion
        #region ARM

        [Category("Arms")]
        [DisplayName("Port Width Position")]
        [Description("Port arm width position")]
        public string PortArmWidthPosition
        {
            get
            {
                // Arm width positions use F2 on metres, so 1.205 shows at centimetre precision.
                return string.Format("{0:F2} {1}", Lext1DataSentence.PortArmWidthPosition.Metres, " m");
            }
        }


        [Category("Arms")]
        [DisplayName("Stbd Width Position")]
        [Description("Stbd arm width position")]
        public string StbdArmWidthPosition
        {
            get
            {
                return string.Format("{0:F2} {1}", Lext1DataSentence.StbdArmWidthPosition.Metres, " m");
            }
        }

        [Category("Arms")]
        [DisplayName("Port Pressure")]
        [Description("Port arm pressure")]
        public string PortArmPressure
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.PortArmPressure.PoundsPerSquareInch, " psi");
            }
        }


        [Category("Arms")]
        [DisplayName("Stbd Pressure")]
        [Description("Stbd arm pressure")]
        public string StbdArmPressure
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.StbdArmPressure.PoundsPerSquareInch, " psi");
            }
        }

        /// <summary>
        /// This is a second "Sea Water" category member outside the Motors region, so it appears in
        /// the grid next to SeaWaterTemperature rather than with the arm pressures.
        /// </summary>
        [Category("Sea Water")]
        [DisplayName("Pressure")]
        [Description("Sea water pressure")]
        public string WaterPressure
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.WaterPressure.PoundsPerSquareInch, " psi");
            }
        }

        #endregion
        #region NOZZLE

        [Category("Nozzles")]
        [DisplayName("Port Tip Position")]
        [Description("Port nozzle tip position")]
        public string PortNozzleTipPosition
        {
            get
            {
                return string.Format("{0:F2} {1}", Lext1DataSentence.PortNozzleTipPosition.Metres, " m");
            }
        }


        [Category("Nozzles")]
        [DisplayName("Stbd Tip Position")]
        [Description("Stbd nozzle tip position")]
        public string StbdNozzleTipPosition
        {
            get
            {
                return string.Format("{0:F2} {1}", Lext1DataSentence.StbdNozzleTipPosition.Metres, " m");
            }
        }

        #endregion
        #region TSS

        [Category("TSS Data")]
        [DisplayName("Burial Depth")]
        [Description("Burial depth from TSS")]
        public string BurialDepthFromTSS
        {
            get
            {
                // TSS values are read in centimetres and rounded to whole units, so 45.6 becomes
                // "46".
                return string.Format("{0:F0} {1}", Lext1DataSentence.BurialDepthFromTSS.Centimetres, " cm");
            }
        }


        [Category("TSS Data")]
        [DisplayName("Lateral Displacement")]
        [Description("Lateral displacement from TSS")]
        public string LateralDisplacementFromTSS
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.LateralDisplacementFromTSS.Centimetres, " cm");
            }
        }

        #endregion

        #region PENETROMETER

        [Category("Penetrometer")]
        [DisplayName("N1 Factor")]
        [Description("Penetrometer N1 factor")]
        public string PenetrometerN1Factor
        {
            get
            {
                // The N1 and N2 factors are raw values formatted F0 with no unit suffix.
                return string.Format("{0:F0}", Lext1DataSentence.PenetrometerN1Factor);
            }
        }

        [Category("Penetrometer")]
        [DisplayName("N2 Factor")]
        [Description("Penetrometer N2 factor")]
        public string PenetrometerN2Factor
        {
            get
            {
                return string.Format("{0:F0}", Lext1DataSentence.PenetrometerN2Factor);
            }
        }

        [Category("Penetrometer")]
        [DisplayName("Extension Pressure")]
        [Description("Penetrometer extension pressure")]
        public string PenetrometerExtensionPressure
        {
            get
            {
                // Penetrometer pressures use F1, unlike the F0 used for the other psi fields, so
                // 12.34 becomes "12.3".
                return string.Format("{0:F1} {1}", Lext1DataSentence.PenetrometerExtensionPressure.PoundsPerSquareInch, " psi");
            }
        }

        [Category("Penetrometer")]
        [DisplayName("Current Pressure")]
        [Description("Penetrometer current pressure")]
        public string PenetrometerCurrentPressure
        {
            get
            {
                return string.Format("{0:F1} {1}", Lext1DataSentence.PenetrometerCurrentPressure.PoundsPerSquareInch, " psi");
            }
        }

        [Category("Penetrometer")]
        [DisplayName("Current Depth")]
        [Description("Penetrometer current depth")]
        public string PenetrometerCurrentDepth
        {
            get
            {
                return string.Format("{0:F2} {1}", Lext1DataSentence.PenetrometerCurrentDepth.Metres, " m");
            }
        }

        [Category("Penetrometer")]
        [DisplayName("kPa 1")]
        [Description("Penetrometer kPa 1")]
        public string PenetrometerKPa1
        {
            get
            {
                // The value is converted to pascals and divided by 1000 to express kilopascals, so
                // 152400 Pa gives 152.4, which F0 rounds to "152". The Max kPa rows below follow
                // the same route.
                return string.Format("{0:F0} {1}", Lext1DataSentence.PenetrometerKPa1.ToPascals().Divide(1000), " kPa");
            }
        }

        [Category("Penetrometer")]
        [DisplayName("kPa 2")]
        [Description("Penetrometer kPa 2")]
        public string PenetrometerKPa2
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.PenetrometerKPa2.ToPascals().Divide(1000), " kPa");
            }
        }

        [Category("Penetrometer")]
        [DisplayName("Max kPa 1")]
        [Description("Penetrometer maximum kPa 1")]
        public string PenetrometerMaxKPa1
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.PenetrometerMaxKPa1.ToPascals().Divide(1000), " kPa");
            }
        }

        [Category("Penetrometer")]
        [DisplayName("Max kPa 2")]
        [Description("Penetrometer maximum kPa 2")]
        public string PenetrometerMaxKPa2
        {
            get
            {
                return string.Format("{0:F0} {1}", Lext1DataSentence.PenetrometerMaxKPa2.ToPascals().Divide(1000), " kPa");
            }
        }

        [Category("Penetrometer")]
        [DisplayName("Max Depth 1")]
        [Description("Penetrometer position at maximum depth 1")]
        public string PenetrometerPosAtMaxDepth1
        {
            get
            {
                // The positions at maximum depth use F2 on metres, matching
                // PenetrometerCurrentDepth, so the two can be compared directly.
                return string.Format("{0:F2} {1}", Lext1DataSentence.PenetrometerPosAtMaxDepth1.Metres, " m");
            }
        }

        [Category("Penetrometer")]
        [DisplayName("Max Depth 2")]
        [Description("Penetrometer position at maximum depth 2")]
        public string PenetrometerPosAtMaxDepth2
        {
            get
            {
                return string.Format("{0:F2} {1}", Lext1DataSentence.PenetrometerPosAtMaxDepth2.Metres, " m");
            }
        }

        #endregion

    }
}
