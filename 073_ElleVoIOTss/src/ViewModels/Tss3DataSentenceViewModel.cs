/*
 * Presents the most recent TSS3 sentence as read-only text properties under TSS3: heave, remote
 * heave, status, pitch and roll. Update ignores every sentence that is not TSS3, and the getters
 * read through a private typed accessor over the base DataSentence.
 */
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Tss.ViewModels
{
    [DisplayName("TSS3")]
    public class Tss3DataSentenceViewModel : DataSentenceViewModel
    {
        public Tss3DataSentenceViewModel(Tss3DataSentence tss3) :
            base(tss3)
        {
        }

        /// <summary>
        /// Any other sentence type is ignored, so the view keeps the last TSS3 sentence.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is Tss3DataSentence tss3)
            {
                DataSentence = tss3;
            }
        }

        /// <summary>
        /// Hidden from the property display; the name includes a space, unlike the category.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "TSS 3"; } }

        /// <summary>
        /// Null when the held sentence is not TSS3; each getter below would then throw
        /// NullReferenceException.
        /// </summary>
        private Tss3DataSentence Tss3DataSentence
        {
            get { return DataSentence as Tss3DataSentence; }
        }

        #region Properties: TSS3

        [Category("TSS3")]
        [DisplayName("Heave")]
        [Description("Heave measurement. Positive heave is above datum")]
        public string Heave
        {
            get { return Tss3DataSentence.Heave.ToString(); }
        }

        [Category("TSS3")]
        [DisplayName("Remote Heave")]
        [Description("Heave at the remote point")]
        public string RemoteHeave
        {
            // Read from its own field on the sentence, not derived here from Heave.
            get { return Tss3DataSentence.RemoteHeave.ToString(); }
        }

        [Category("TSS3")]
        [DisplayName("Status")]
        public string TssStatus
        {
            // The status is already a string and is shown unchanged.
            get { return Tss3DataSentence.TssStatus; }
        }

        [Category("TSS3")]
        [DisplayName("Pitch")]
        [Description("Pitch measurement. Positive is bow up")]
        public string Pitch
        {
            get { return Tss3DataSentence.Pitch.ToString(); }
        }

        [Category("TSS3")]
        [DisplayName("Roll")]
        [Description("Roll measurement. Positive is port up")]
        public string Roll
        {
            get { return Tss3DataSentence.Roll.ToString(); }
        }
        #endregion
    }
}
