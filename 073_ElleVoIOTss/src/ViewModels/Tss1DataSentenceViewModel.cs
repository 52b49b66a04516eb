/*
 * Presents the most recent TSS1 sentence as read-only text properties grouped under TSS1,
 * including heave, pitch and roll with their sign conventions. Update keeps the held sentence
 * unless a TSS1 sentence arrives, and the getters read through a private typed accessor over the
 * base DataSentence.
 */
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Tss.ViewModels
{
    [DisplayName("TSS1")]
    public class Tss1DataSentenceViewModel : DataSentenceViewModel
    {
        public Tss1DataSentenceViewModel(Tss1DataSentence tss1) :
            base(tss1)
        {
        }

        /// <summary>
        /// Any other sentence type is ignored, so the view keeps the last TSS1 sentence.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is Tss1DataSentence tss1)
            {
                DataSentence = tss1;
            }
        }

        /// <summary>
        /// The display name carries a space, unlike the TSS1 category and the class display name.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "TSS 1"; } }

        /// <summary>
        /// Null when the held sentence is not TSS1, in which case each getter below throws
        /// NullReferenceException.
        /// </summary>
        private Tss1DataSentence Tss1DataSentence
        {
            get { return DataSentence as Tss1DataSentence; }
        }

        #region Properties: TSS1

        [Category("TSS1")]
        [DisplayName("Horizontal Acceleration")]
        public string HorizontalAcceleration
        {
            // Numeric values get no unit or rounding here; each uses its own ToString.
            get { return Tss1DataSentence.HorizontalAcceleration.ToString(); }
        }

        [Category("TSS1")]
        [DisplayName("Vertical Acceleration")]
        public string VerticalAcceleration
        {
            get { return Tss1DataSentence.VerticalAcceleration.ToString(); }
        }

        [Category("TSS1")]
        [DisplayName("Heave")]
        [Description("Heave measurement. Positive heave is above datum")]
        public string Heave
        {
            get { return Tss1DataSentence.Heave.ToString(); }
        }

        [Category("TSS1")]
        [DisplayName("Status")]
        public string StatusFlag
        {
            // The status is already text and is passed through unchanged, unlike the numeric
            // fields, which go through ToString.
            get { return Tss1DataSentence.StatusFlag; }
        }

        [Category("TSS1")]
        [DisplayName("Pitch")]
        [Description("Pitch measurement. Positive is bow up")]
        public string Pitch
        {
            get { return Tss1DataSentence.Pitch.ToString(); }
        }

        [Category("TSS1")]
        [DisplayName("Roll")]
        [Description("Roll measurement. Positive is port up")]
        public string Roll
        {
            get { return Tss1DataSentence.Roll.ToString(); }
        }
        #endregion
    }
}
