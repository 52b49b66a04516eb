/*
 * Shows a PSXN sentence as two groups of rows: PSXN 20 quality flags and PSXN 23 attitude and
 * heave. Update stores a new sentence only when it is a PsxnDataSentence. Each getter reaches
 * PsxnData through the PsxnDataSentence cast on every read.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// Unlike its sibling view models, this class carries no class-level DisplayName, so reflection
    /// readers that look for one fall back to the type name.
    /// </summary>
    internal class PsxnViewModel : NmeaDataSentenceViewModel
	{
		public PsxnViewModel(PsxnDataSentence psxnDataSentence) : base(psxnDataSentence)
		{}

		/// <summary>
		/// Only a PsxnDataSentence is stored here; a sentence of any other type is ignored.
		/// </summary>
		public override void Update(DataSentence dataSentence)
		{
			if (dataSentence is PsxnDataSentence psxn)
			{
                DataSentence = psxn;
			}
		}

		[Browsable(false)]
		public override string Name => "PSXN";

        private PsxnDataSentence PsxnDataSentence => DataSentence as PsxnDataSentence;

        #region Psxn 20
        /// <summary>
        /// The quality rows return the PsxnData.DataQuality enum itself rather than a string,
        /// leaving its display to the grid.
        /// </summary>
        [Category("PSXN 20")]
        [DisplayName("Position Quality")]
        public PsxnData.DataQuality PositionQuality => PsxnDataSentence.PsxnData.PositionQuality;

        [Category("PSXN 20")]
        [DisplayName("Height Quality")]
        public PsxnData.DataQuality HeightQuality => PsxnDataSentence.PsxnData.HeightQuality;

        [Category("PSXN 20")]
        [DisplayName("Heading Quality")]
        public PsxnData.DataQuality HeadingQuality => PsxnDataSentence.PsxnData.HeadingQuality;

        [Category("PSXN 20")]
        [DisplayName("Roll Pitch Quality")]
        public PsxnData.DataQuality RollPitchQuality => PsxnDataSentence.PsxnData.RollPitchQuality;
        #endregion


        #region Psxn 23
        /// <summary>
        /// Angles go through ToDisplayAngleString and heave goes through ToDistanceString, so their
        /// text format comes from those helpers rather than from plain ToString.
        /// </summary>
        [Category("PSXN 23")]
        [DisplayName("Roll")]
        public string Roll => PsxnDataSentence.PsxnData.Roll.ToDisplayAngleString();

        [Category("PSXN 23")]
        [DisplayName("Pitch")]
        public string Pitch => PsxnDataSentence.PsxnData.Pitch.ToDisplayAngleString();

        [Category("PSXN 23")]
        [DisplayName("Heading")]
        public string Heading => PsxnDataSentence.PsxnData.Heading.ToDisplayAngleString();

        [Category("PSXN 23")]
        [DisplayName("Heave")]
        public string Heave => PsxnDataSentence.PsxnData.Heave.ToDistanceString();

        #endregion

    }
}
