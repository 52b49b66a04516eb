/*
 * Wraps a pipelay input V1.2 data sentence for display as read-only text. Each public string
 * property reads one field from the wrapped sentence and formats it with an extension method that
 * suits the value: projected coordinate, CRS position, elevation, angle, distance or temperature.
 * Category, DisplayName and PropertySortOrder attributes group the values into sections (pipe
 * touchdown, structure transponder, two ROVs, deepest ROV, vessel, lower tensioner) and fix the
 * order of the leading entries in each section. Update swaps in a newer sentence. The getters hold
 * no copies of the data; they read the current sentence on every call, so they show whatever was
 * stored last.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Helpers;
using Infragistics.Controls.Editors;

namespace ElleVo.IO.PipelayInput.DataSentences.ViewModels
{
    class PipelayInputV1_2DataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The parameter type only accepts a V1.2 sentence, so the cast in PipeDataSentence matches
        /// the initial value. The base constructor gets null for its second argument.
        /// </summary>
        public PipelayInputV1_2DataSentenceViewModel(PipelayInputDataSentenceV1_2 
            dataSentence)
            :base(dataSentence, null)
        { }

        /// <summary>
        /// Called with each new sentence; a sentence of any other type is ignored rather than
        /// rejected.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            // The as cast gives null for both a null argument and a sentence of another type, so
            // neither one replaces the stored sentence.
            var navigationData = dataSentence as PipelayInputDataSentenceV1_2;
            if (navigationData != null)
            {
                // After this assignment every getter below reads from the new sentence.
                this.DataSentence = navigationData;
            }
        }

        /// <summary>
        /// Casts again on every access instead of caching. If DataSentence holds null or another
        /// type, this returns null and each getter below throws a NullReferenceException when it
        /// dereferences it.
        /// </summary>
        private PipelayInputDataSentenceV1_2 PipeDataSentence
        { get { return DataSentence as PipelayInputDataSentenceV1_2; } }

        #region DataValues

        /// <summary>
        /// Browsable(false) keeps this fixed label out of the browsable property list, while the
        /// data properties below stay visible.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "Pipelay Input V1.2"; } }

        /// <summary>
        /// The "O" round-trip format gives an ISO 8601 string with seven fractional-second digits
        /// and a zone suffix that depends on the value's Kind.
        /// </summary>
        public string MessageUtc
        { get { return (PipeDataSentence.MessageUtc.ToString("O")); } }

        /// <summary>
        /// Uses the field's default ToString, so its format is not the same as the round-trip form
        /// used for MessageUtc.
        /// </summary>
        public string MessageSystemTime
        { get { return (PipeDataSentence.MessageSystemTime.ToString()); } }

        /// <summary>
        /// Passed through as stored, with no formatting.
        /// </summary>
        public string EPSG_Code
        { get { return (PipeDataSentence.EPSG_Code); } }

        #region Pipe Touchdown
        /// <summary>
        /// Sort orders 1 to 3 put Easting, Northing and Position first in this category. Depth and
        /// Status have no sort order.
        /// </summary>
        [Category("Pipe Touchdown")]
        [PropertySortOrder(1)]
        [DisplayName("Easting")]
        public string PipeTdEasting
        { get { return (PipeDataSentence.PipeTdEasting.ToProjected2DString()); } }

        [Category("Pipe Touchdown")]
        [PropertySortOrder(2)]
        [DisplayName("Northing")]
        public string PipeTdNorthing
        { get { return (PipeDataSentence.PipeTdNorthing.ToProjected2DString()); } }

        /// <summary>
        /// Every Position and Geographic 2D property in this class calls ToFormattedCRSString with
        /// the same single-space argument.
        /// </summary>
        [Category("Pipe Touchdown")]
        [PropertySortOrder(3)]
        [DisplayName("Position")]
        public string PipeTdGeographic2D
        { get { return (PipeDataSentence.PipeTdGeographic2D.ToFormattedCRSString(" ")); } }

        [Category("Pipe Touchdown")]
        [DisplayName("Depth")]
        public string PipeTdDepth
        { get { return (PipeDataSentence.PipeTdDepth.ToElevationString()); } }


        /// <summary>
        /// Turns the boolean flag into text: true shows "Valid" and false shows "Invalid".
        /// </summary>
        [Category("Pipe Touchdown")]
        [DisplayName("Status")]
        public string PipeTdStatusFlag
        { get { return (PipeDataSentence.PipeTdStatusFlag ? "Valid" : "Invalid"); } }

        #endregion

        #region Pipeline Structure Transponder

        /// <summary>
        /// Has the same layout as Pipe Touchdown but no status entry.
        /// </summary>
        [Category("Structure Transponder")]
        [PropertySortOrder(1)]
        [DisplayName("Easting")]
        public string StructureTransponderEasting
        { get { return (PipeDataSentence.StructureTransponderEasting.ToProjected2DString()); } }

        [Category("Structure Transponder")]
        [PropertySortOrder(2)]
        [DisplayName("Northing")]
        public string StructureTransponderNorthing
        { get { return (PipeDataSentence.StructureTransponderNorthing.ToProjected2DString()); } }

        [Category("Structure Transponder")]
        [PropertySortOrder(3)]
        [DisplayName("Position")]
        public string StructureGeographic2D
        { get { return (PipeDataSentence.StructureGeographic2D.ToFormattedCRSString(" ")); } }

        [Category("Structure Transponder")]
        [DisplayName("Depth")]
        public string StructureTransponderDepth
        { get { return (PipeDataSentence.StructureTransponderDepth.ToElevationString()); } }

        #endregion

        #region ROV 1

        /// <summary>
        /// ROV 1 orders Easting, Northing, Position, Depth and Heading as 1 to 5. The attitude,
        /// temperature, altitude and seabed entries have no order.
        /// </summary>
        [Category("ROV 1")]
        [PropertySortOrder(1)]
        [DisplayName("Easting")]
        public string Rov1Easting
        { get { return (PipeDataSentence.Rov1Easting.ToProjected2DString()); } }

        [Category("ROV 1")]
        [PropertySortOrder(2)]
        [DisplayName("Northing")]
        public string Rov1Northing
        { get { return (PipeDataSentence.Rov1Northing.ToProjected2DString()); } }

        [Category("ROV 1")]
        [PropertySortOrder(3)]
        [DisplayName("Position")]
        public string Rov1Geographic2d
        { get { return (PipeDataSentence.Rov1Geographic2d.ToFormattedCRSString(" ")); } }

        [Category("ROV 1")]
        [PropertySortOrder(4)]
        [DisplayName("Depth")]
        public string Rov1Depth
        { get { return (PipeDataSentence.Rov1Depth.ToElevationString()); } }

        /// <summary>
        /// ROV heading, pitch and roll use ToDisplayAngleString. The vessel angles use
        /// ToDisplayAngleValueString instead.
        /// </summary>
        [Category("ROV 1")]
        [PropertySortOrder(5)]
        [DisplayName("Heading")]
        public string Rov1Heading
        { get { return (PipeDataSentence.Rov1Heading.ToDisplayAngleString()); } }

        [Category("ROV 1")]
        [DisplayName("Pitch")]
        public string Rov1Pitch
        { get { return (PipeDataSentence.Rov1Pitch.ToDisplayAngleString()); } }

        [Category("ROV 1")]
        [DisplayName("Roll")]
        public string Rov1Roll
        { get { return (PipeDataSentence.Rov1Roll.ToDisplayAngleString()); } }

        [Category("ROV 1")]
        [DisplayName("Temperature")]
        public string Rov1Temperature
        { get { return (PipeDataSentence.Rov1Temperature.ToTemperatureDisplayString()); } }

        /// <summary>
        /// Altitude is formatted as a distance, Seabed Depth with ToDisplayElevationString and
        /// Depth with ToElevationString, so the three vertical values go through three different
        /// formatters.
        /// </summary>
        [Category("ROV 1")]
        [DisplayName("Altitude")]
        public string Rov1Altitude
        { get { return (PipeDataSentence.Rov1Altitude.ToDistanceString()); } }

        [Category("ROV 1")]
        [DisplayName("Seabed Depth")]
        public string Rov1SeabedDepth
        { get { return (PipeDataSentence.Rov1SeabedDepth.ToDisplayElevationString()); } }

        #endregion

        #region ROV 2

        /// <summary>
        /// Mirrors the ROV 1 block attribute for attribute and reads the Rov2 fields.
        /// </summary>
        [Category("ROV 2")]
        [PropertySortOrder(1)]
        [DisplayName("Easting")]
        public string Rov2Easting
        { get { return (PipeDataSentence.Rov2Easting.ToProjected2DString()); } }

        [Category("ROV 2")]
        [PropertySortOrder(2)]
        [DisplayName("Northing")]
        public string Rov2Northing
        { get { return (PipeDataSentence.Rov2Northing.ToProjected2DString()); } }

        [Category("ROV 2")]
        [PropertySortOrder(3)]
        [DisplayName("Position")]
        public string Rov2Geographic2d
        { get { return (PipeDataSentence.Rov2Geographic2d.ToFormattedCRSString(" ")); } }

        [Category("ROV 2")]
        [PropertySortOrder(4)]
        [DisplayName("Depth")]
        public string Rov2Depth
        { get { return (PipeDataSentence.Rov2Depth.ToElevationString()); } }

        [Category("ROV 2")]
        [PropertySortOrder(5)]
        [DisplayName("Heading")]
        public string Rov2Heading
        { get { return (PipeDataSentence.Rov2Heading.ToDisplayAngleString()); } }

        [Category("ROV 2")]
        [DisplayName("Pitch")]
        public string Rov2Pitch
        { get { return (PipeDataSentence.Rov2Pitch.ToDisplayAngleString()); } }

        [Category("ROV 2")]
        [DisplayName("Roll")]
        public string Rov2Roll
        { get { return (PipeDataSentence.Rov2Roll.ToDisplayAngleString()); } }

        [Category("ROV 2")]
        [DisplayName("Temperature")]
        public string Rov2Temperature
        { get { return (PipeDataSentence.Rov2Temperature.ToTemperatureDisplayString()); } }

        [Category("ROV 2")]
        [DisplayName("Altitude")]
        public string Rov2Altitude
        { get { return (PipeDataSentence.Rov2Altitude.ToDistanceString()); } }

        [Category("ROV 2")]
        [DisplayName("Seabed Depth")]
        public string Rov2SeabedDepth
        { get { return (PipeDataSentence.Rov2SeabedDepth.ToDisplayElevationString()); } }

        #endregion

        #region Deepest ROV

        /// <summary>
        /// Shows the sentence's DeepestSeabedDepth and DeepestRovPosition as given. This class does
        /// not compare the two ROVs to pick the deepest one.
        /// </summary>
        [Category("Deepest ROV")]
        [DisplayName("Seabed Depth")]
        public string DeepestRovSeabedDepth
        { get { return (PipeDataSentence.DeepestSeabedDepth.ToDisplayElevationString()); } }

        [Category("Deepest ROV")]
        [DisplayName("Position")]
        public string DeepestRovPosition
        { get { return (PipeDataSentence.DeepestRovPosition.ToFormattedCRSString(" ")); } }

        #endregion

        #region Vessel

        /// <summary>
        /// The Vessel block labels its position "Geographic 2D" and its vertical value "Height",
        /// where the ROV blocks use "Position" and "Depth".
        /// </summary>
        [Category("Vessel")]
        [PropertySortOrder(1)]
        [DisplayName("Easting")]
        public string VesselEasting
        { get { return (PipeDataSentence.VesselEasting.ToProjected2DString()); } }

        [Category("Vessel")]
        [PropertySortOrder(2)]
        [DisplayName("Northing")]
        public string VesselNorthing
        { get { return (PipeDataSentence.VesselNorthing.ToProjected2DString()); } }

        [Category("Vessel")]
        [PropertySortOrder(3)]
        [DisplayName("Geographic 2D")]
        public string VesselGeographic2d
        { get { return (PipeDataSentence.VesselGeographic2d.ToFormattedCRSString(" ")); } }

        [Category("Vessel")]
        [PropertySortOrder(4)]
        [DisplayName("Height")]
        public string VesselHeight
        { get { return (PipeDataSentence.VesselHeight.ToElevationString()); } }

        /// <summary>
        /// Vessel angles are formatted with ToDisplayAngleValueString, unlike the ROV angles.
        /// </summary>
        [Category("Vessel")]
        [PropertySortOrder(5)]
        [DisplayName("Heading")]
        public string VesselHeading
        { get { return (PipeDataSentence.VesselHeading.ToDisplayAngleValueString()); } }

        /// <summary>
        /// Reads the sentence's RateOfTurn member, which has no Vessel prefix, and formats it with
        /// its own ToDisplayString.
        /// </summary>
        [Category("Vessel")]
        [DisplayName("Rate of Turn")]
        public string VesselRateOfTurn
        { get { return (PipeDataSentence.RateOfTurn.ToDisplayString()); } }

        [Category("Vessel")]
        [DisplayName("Pitch")]
        public string VesselPitch
        { get { return (PipeDataSentence.VesselPitch.ToDisplayAngleValueString()); } }

        [Category("Vessel")]
        [DisplayName("Roll")]
        public string VesselRoll
        { get { return (PipeDataSentence.VesselRoll.ToDisplayAngleValueString()); } }

        /// <summary>
        /// Heave uses the same distance formatter as ROV altitude.
        /// </summary>
        [Category("Vessel")]
        [DisplayName("Heave")]
        public string VesselHeave
        { get { return (PipeDataSentence.VesselHeave.ToDistanceString()); } }

        #endregion

        #region Lower Tensioner

        /// <summary>
        /// The Lower Tensioner block has position and height only, ordered 1 to 4 like the vessel's
        /// first four entries.
        /// </summary>
        [Category("Lower Tensioner")]
        [PropertySortOrder(1)]
        [DisplayName("Easting")]
        public string LowerTensionerEasting
        { get { return (PipeDataSentence.LowerTensionerEasting.ToProjected2DString()); } }

        [Category("Lower Tensioner")]
        [PropertySortOrder(2)]
        [DisplayName("Northing")]
        public string LowerTensionerNorthing
        { get { return (PipeDataSentence.LowerTensionerNorthing.ToProjected2DString()); } }

        /// <summary>
        /// The property name matches the sentence member it reads, spelling included.
        /// </summary>
        [Category("Lower Tensioner")]
        [PropertySortOrder(3)]
        [DisplayName("Geographic 2D")]
        public string LowerTensionderGeographic2d
        { get { return (PipeDataSentence.LowerTensionderGeographic2d.ToFormattedCRSString(" ")); } }

        [Category("Lower Tensioner")]
        [PropertySortOrder(4)]
        [DisplayName("Height")]
        public string LowerTensionerHeight
        { get { return (PipeDataSentence.LowerTensionerHeight.ToElevationString()); } }

        #endregion

        #endregion
    }
}
