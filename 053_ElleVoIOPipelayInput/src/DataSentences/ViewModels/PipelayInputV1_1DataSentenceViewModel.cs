/*
 * Presents a pipelay input V1.1 data sentence as read-only display strings for a property-grid
 * style view. The constructor and Update hand the sentence to the base class's DataSentence. Every
 * public getter reads through the private PipeDataSentence cast and turns one field into text with
 * a formatting extension method at the moment it is read. Category, DisplayName and
 * PropertySortOrder attributes group the values into touchdown, structure transponder, two ROVs,
 * deepest ROV, vessel and lower tensioner sections. Nothing is cached, so after Update swaps the
 * sentence, the next read of any property shows the new values.
 */
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using Infragistics.Controls.Editors;
using System.ComponentModel;

namespace ElleVo.IO.PipelayInput.DataSentences.ViewModels
{
    class PipelayInputV1_1DataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// Takes the typed sentence so the base class starts out holding a
        /// PipelayInputDataSentenceV1_1, which the PipeDataSentence cast depends on.
        /// </summary>
        public PipelayInputV1_1DataSentenceViewModel(PipelayInputDataSentenceV1_1 dataSentence) : base(dataSentence)
        {

        }
        /// <summary>
        /// Swaps in a newer sentence. A sentence of any other type, or null, fails the pattern
        /// match and is ignored without error, leaving the previous sentence and every displayed
        /// value unchanged.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is PipelayInputDataSentenceV1_1 pipeDataSentence)
            {
                DataSentence = pipeDataSentence;
            }
        }

        /// <summary>
        /// All getters read through this cast. Because it uses as, a DataSentence of another type
        /// would yield null and each getter would then throw NullReferenceException, which is why
        /// the constructor and Update accept only the V1.1 type.
        /// </summary>
        private PipelayInputDataSentenceV1_1 PipeDataSentence => DataSentence as PipelayInputDataSentenceV1_1;

        /// <summary>
        /// Browsable(false) keeps the display name out of the listed properties, so it does not
        /// appear as a row beside the sentence values.
        /// </summary>
        [Browsable(false)]
        public override string Name => "Pipelay Input V1.1";

        /// <summary>
        /// The O format is the round-trip ISO 8601 pattern, with full fractional seconds and a kind
        /// or offset marker, so the UTC stamp reads the same on every machine.
        /// </summary>
        public string MessageUtc => PipeDataSentence.MessageUtc.ToString("O");

        /// <summary>
        /// Unlike MessageUtc, this uses the parameterless ToString, so its layout follows the
        /// current culture and can differ between machines.
        /// </summary>
        public string MessageSystemTime => PipeDataSentence.MessageSystemTime.ToString();

        public string EPSG_Code => PipeDataSentence.EPSG_Code;

        #region Pipe Touchdown
        /// <summary>
        /// PropertySortOrder ranks Easting, Northing and Position as 1, 2 and 3 within each
        /// category. The ROV and vessel sections add Depth or Height as 4 and Heading as 5, and the
        /// lower tensioner adds Height as 4.
        /// </summary>
        [Category("Pipe Touchdown")]
        [DisplayName("Easting")]
        [PropertySortOrder(1)]
        public string PipeTdEasting => PipeDataSentence.PipeTdEasting.ToProjected2DString();

        [Category("Pipe Touchdown")]
        [DisplayName("Northing")]
        [PropertySortOrder(2)]
        public string PipeTdNorthing => PipeDataSentence.PipeTdNorthing.ToProjected2DString();

        [Category("Pipe Touchdown")]
        [DisplayName("Position")]
        [PropertySortOrder(3)]
        public string PipeTdGeographic2D => PipeDataSentence.PipeTdGeographic2D.ToFormattedCRSString();

        /// <summary>
        /// Touchdown and structure depths use ToElevationString, while the seabed depths further
        /// down use ToDisplayElevationString. Pick the matching helper when adding a similar field
        /// so its text lines up with its neighbours.
        /// </summary>
        [Category("Pipe Touchdown")]
        [DisplayName("Depth")]
        public string PipeTdDepth => PipeDataSentence.PipeTdDepth.ToElevationString();

        /// <summary>
        /// The boolean flag is mapped to fixed words: true shows Valid and false shows Invalid,
        /// with no third state.
        /// </summary>
        [Category("Pipe Touchdown")]
        [DisplayName("Status")]
        public string PipeTdStatusFlag => PipeDataSentence.PipeTdStatusFlag ? "Valid" : "Invalid";
        #endregion

        #region Structure
        [Category("Structure Transponder")]
        [DisplayName("Easting")]
        [PropertySortOrder(1)]
        public string StructureTransponderEasting => PipeDataSentence.StructureTransponderEasting.ToProjected2DString();

        [Category("Structure Transponder")]
        [DisplayName("Northing")]
        [PropertySortOrder(2)]
        public string StructureTransponderNorthing => PipeDataSentence.StructureTransponderNorthing.ToProjected2DString();

        [Category("Structure Transponder")]
        [DisplayName("Position")]
        [PropertySortOrder(3)]
        public string StructureGeographic2D => PipeDataSentence.StructureGeographic2D.ToFormattedCRSString();

        [Category("Structure Transponder")]
        [DisplayName("Depth")]
        public string StructureTransponderDepth => PipeDataSentence.StructureTransponderDepth.ToElevationString();
        #endregion

        #region ROV 1
        [Category("ROV 1")]
        [DisplayName("Easting")]
        [PropertySortOrder(1)]
        public string Rov1Easting => PipeDataSentence.Rov1Easting.ToProjected2DString();

        [Category("ROV 1")]
        [DisplayName("Northing")]
        [PropertySortOrder(2)]
        public string Rov1Northing  => PipeDataSentence.Rov1Northing.ToProjected2DString();

        [Category("ROV 1")]
        [DisplayName("Position")]
        [PropertySortOrder(3)]
        public string Rov1Geographic2d   => PipeDataSentence.Rov1Geographic2d.ToFormattedCRSString();

        [Category("ROV 1")]
        [DisplayName("Depth")]
        [PropertySortOrder(4)]
        public string Rov1Depth => PipeDataSentence.Rov1Depth.ToElevationString();

        [Category("ROV 1")]
        [DisplayName("Heading")]
        [PropertySortOrder(5)]
        public string Rov1Heading  => PipeDataSentence.Rov1Heading.ToDisplayAngleString();

        [Category("ROV 1")]
        [DisplayName("Pitch")]
        public string Rov1Pitch  => PipeDataSentence.Rov1Pitch.ToDisplayAngleString();

        [Category("ROV 1")]
        [DisplayName("Roll")]
        public string Rov1Roll  => PipeDataSentence.Rov1Roll.ToDisplayAngleString();

        [Category("ROV 1")]
        [DisplayName("Temperature")]
        public string Rov1Temperature  => PipeDataSentence.Rov1Temperature.ToTemperatureDisplayString();

        [Category("ROV 1")]
        [DisplayName("Altitude")]
        public string Rov1Altitude  => PipeDataSentence.Rov1Altitude.ToDistanceString();

        [Category("ROV 1")]
        [DisplayName("Seabed Depth")]
        public string Rov1SeabedDepth  => PipeDataSentence.Rov1SeabedDepth.ToDisplayElevationString();

        #endregion

        #region ROV 2
        /// <summary>
        /// The ROV 2 block repeats ROV 1 field for field, reading the Rov2 members instead. An edit
        /// to one block leaves the other unchanged unless it is repeated there.
        /// </summary>
        [Category("ROV 2")]
        [DisplayName("Easting")]
        [PropertySortOrder(1)]
        public string Rov2Easting => PipeDataSentence.Rov2Easting.ToProjected2DString();

        [Category("ROV 2")]
        [DisplayName("Northing")]
        [PropertySortOrder(2)]
        public string Rov2Northing  => PipeDataSentence.Rov2Northing.ToProjected2DString();

        [Category("ROV 2")]
        [DisplayName("Position")]
        [PropertySortOrder(3)]
        public string Rov2Geographic2d   => PipeDataSentence.Rov2Geographic2d.ToFormattedCRSString();

        [Category("ROV 2")]
        [DisplayName("Depth")]
        [PropertySortOrder(4)]
        public string Rov2Depth => PipeDataSentence.Rov2Depth.ToElevationString();

        [Category("ROV 2")]
        [DisplayName("Heading")]
        [PropertySortOrder(5)]
        public string Rov2Heading  => PipeDataSentence.Rov2Heading.ToDisplayAngleString();

        [Category("ROV 2")]
        [DisplayName("Pitch")]
        public string Rov2Pitch  => PipeDataSentence.Rov2Pitch.ToDisplayAngleString();

        [Category("ROV 2")]
        [DisplayName("Roll")]
        public string Rov2Roll  => PipeDataSentence.Rov2Roll.ToDisplayAngleString();

        [Category("ROV 2")]
        [DisplayName("Temperature")]
        public string Rov2Temperature  => PipeDataSentence.Rov2Temperature.ToTemperatureDisplayString();

        [Category("ROV 2")]
        [DisplayName("Altitude")]
        public string Rov2Altitude  => PipeDataSentence.Rov2Altitude.ToDistanceString();

        [Category("ROV 2")]
        [DisplayName("Seabed Deptj")]
        public string Rov2SeabedDepth  => PipeDataSentence.Rov2SeabedDepth.ToDisplayElevationString();

        #endregion

        #region Deepest ROV
        /// <summary>
        /// Reads DeepestSeabedDepth from the sentence. The view property adds Rov to that name, so
        /// a search for the sentence field name will not match this getter.
        /// </summary>
        [Category("Deepest ROV")]
        [DisplayName("Seabed Depth")]
        public string DeepestRovSeabedDepth  => PipeDataSentence.DeepestSeabedDepth.ToDisplayElevationString();

        /// <summary>
        /// Only seabed depth and position are shown for the deepest ROV, without easting, northing
        /// or any sort order.
        /// </summary>
        [Category("Deepest ROV")]
        [DisplayName("Position")]
        public string DeepestRovPosition => PipeDataSentence.DeepestRovPosition.ToFormattedCRSString();
        #endregion

        #region Vessel
        [Category("Vessel")]
        [DisplayName("Easting")]
        [PropertySortOrder(1)]
        public string VesselEasting => PipeDataSentence.VesselEasting.ToProjected2DString();

        [Category("Vessel")]
        [DisplayName("Northing")]
        [PropertySortOrder(2)]
        public string VesselNorthing  => PipeDataSentence.VesselNorthing.ToProjected2DString();

        [Category("Vessel")]
        [DisplayName("Geographic 2D")]
        [PropertySortOrder(3)]
        public string VesselGeographic2d   => PipeDataSentence.VesselGeographic2d.ToFormattedCRSString();

        [Category("Vessel")]
        [DisplayName("Height")]
        [PropertySortOrder(4)]
        public string VesselHeight => PipeDataSentence.VesselHeight.ToElevationString();

        /// <summary>
        /// Vessel heading, pitch and roll use ToDisplayAngleValueString, whereas the ROV sections
        /// use ToDisplayAngleString, so the two sections may render angles differently.
        /// </summary>
        [Category("Vessel")]
        [DisplayName("Heading")]
        [PropertySortOrder(5)]
        public string VesselHeading  => PipeDataSentence.VesselHeading.ToDisplayAngleValueString();

        [Category("Vessel")]
        [DisplayName("Pitch")]
        public string VesselPitch  => PipeDataSentence.VesselPitch.ToDisplayAngleValueString();

        [Category("Vessel")]
        [DisplayName("Roll")]
        public string VesselRoll  => PipeDataSentence.VesselRoll.ToDisplayAngleValueString();

        /// <summary>
        /// Heave goes through the distance formatter, the same one used for ROV altitude, rather
        /// than the elevation formatter used for depths and heights.
        /// </summary>
        [Category("Vessel")]
        [DisplayName("Heave")]
        public string VesselHeave  => PipeDataSentence.VesselHeave.ToDistanceString();
        #endregion

        #region Lower Tensioner
        [Category("Lower Tensioner")]
        [DisplayName("Easting")]
        [PropertySortOrder(1)]
        public string LowerTensionerEasting => PipeDataSentence.LowerTensionerEasting.ToProjected2DString();

        [Category("Lower Tensioner")]
        [DisplayName("Northing")]
        [PropertySortOrder(2)]
        public string LowerTensionerNorthing  => PipeDataSentence.LowerTensionerNorthing.ToProjected2DString();

        /// <summary>
        /// The lower tensioner section shows easting, northing, position and height only, with no
        /// attitude fields unlike the vessel section.
        /// </summary>
        [Category("Lower Tensioner")]
        [DisplayName("Geographic 2D")]
        [PropertySortOrder(3)]
        public string LowerTensionderGeographic2d   => PipeDataSentence.LowerTensionderGeographic2d.ToFormattedCRSString();

        [Category("Lower Tensioner")]
        [DisplayName("Height")]
        [PropertySortOrder(4)]
        public string LowerTensionerHeight => PipeDataSentence.LowerTensionerHeight.ToElevationString();
        #endregion
    }
}
