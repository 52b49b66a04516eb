/*
 * Exposes a TSS2 sentence's heading, heave, pitch, roll and status flags as text properties for a
 * property-grid view. Update replaces the base DataSentence only with another Tss2DataSentence.
 * Each getter reads the current sentence through the private typed accessor, converting numeric
 * values with their default ToString.
 */
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Tss.ViewModels
{
    [DisplayName("TSS2")]
    public class Tss2DataSentenceViewModel : DataSentenceViewModel
    {
        public Tss2DataSentenceViewModel(Tss2DataSentence tss2)  :
            base(tss2)
        {

        }

        public override void Update(DataSentence dataSentence)
        {
            // Non-TSS2 or null input fails the pattern match and leaves the current sentence
            // unchanged.
            if (dataSentence is Tss2DataSentence Tss2)
            {
                DataSentence = Tss2;
            }
        }


        /// <summary>
        /// Hidden from the grid; its text contains a space, unlike the class DisplayName.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "TSS 2"; } }
        /// <summary>
        /// Returns null if DataSentence holds another type, and the getters dereference it
        /// unchecked.
        /// </summary>
        private Tss2DataSentence Tss2DataSentence
        {
            get { return DataSentence as Tss2DataSentence; }
        }

        #region Properties: Raw TSS2

        [Category("TSS2")]
        [DisplayName("Heading")]
        [Description("Heading")]
        public string Heading
        {
            // Uses the heading type's default ToString formatting; no decimal places are fixed
            // here, unlike the BMT2 update rate.
            get { return Tss2DataSentence.Heading.ToString(); }
        }

        [Category("TSS2")]
        [DisplayName("Heave")]
        [Description("Heave measurement. Positive heave is above datum")]
        public string Heave
        {
            get { return Tss2DataSentence.Heave.ToString(); }
        }

        [Category("TSS2")]
        [DisplayName("Status")]
        public string Status
        {
            // Status flags are already strings in the sentence and pass through unchanged.
            get { return Tss2DataSentence.StatusFlag; }
        }

        [Category("TSS2")]
        [DisplayName("Heading Status")]
        public string HeadingStatus
        {
            get { return Tss2DataSentence.HeadingStatusFlag; }
        }
        [Category("TSS2")]
        [DisplayName("Pitch")]
        [Description("Pitch measurement. Positive is bow up")]
        public string Pitch
        {
            get { return Tss2DataSentence.Pitch.ToString(); }
        }

        [Category("TSS2")]
        [DisplayName("Roll")]
        [Description("Roll measurement. Positive is port up")]
        public string Roll
        {
            get { return Tss2DataSentence.Roll.ToString(); }
        }
        #endregion

    }
}
