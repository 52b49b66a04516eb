/*
 * Shows the fields of a SON1 data sentence as read-only properties for a property grid. The
 * constructor hands the sentence to the base view model, and Update replaces it with a newer one.
 * Each getter reads from whichever sentence is current when it is called.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.LodestarInput.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

using System.ComponentModel;

namespace ElleVo.IO.LodestarInput.ViewModels
{
    [DisplayName("SON1")]
    internal class Son1DataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The sentence given here is the first one the getters read. The second base argument is
        /// passed as null.
        /// </summary>
        public Son1DataSentenceViewModel(Son1DataSentence son1DataSentence)
            : base(son1DataSentence, null)
        {
        }

        /// <summary>
        /// Only a Son1DataSentence replaces the current sentence. Any other type, or null (for
        /// which the is test is false), is ignored, so the view keeps showing the last SON1 values.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is Son1DataSentence)
            {
                Son1DataSentence sentence = dataSentence as Son1DataSentence;
                if (sentence != null)
                {
                    DataSentence = sentence;
                }
            }
        }

        /// <summary>
        /// Browsable(false) hides this from the property grid, but code that reads Name still gets
        /// SON1.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get { return "SON1"; }
        }

        /// <summary>
        /// Casts the stored sentence back to its SON1 type. Every public getter below goes through
        /// this, so they rely on Update letting only SON1 sentences in.
        /// </summary>
        private Son1DataSentence Son1DataSentence
        {
            get
            {
                return DataSentence as Son1DataSentence;
            }
        }

        /// <summary>
        /// Category, DisplayName and Description control how a property grid groups, labels and
        /// explains this value.
        /// </summary>
        [Category("Data")]
        [DisplayName("Surge")]
        [Description("Measured surge")]
        public Length Surge
        {
            get { return Son1DataSentence.Surge; }
        }

        [Category("Data")]
        [DisplayName("Sway")]
        [Description("Measured sway")]
        public Length Sway
        {
            get { return Son1DataSentence.Sway; }
        }

        [Category("Data")]
        [DisplayName("Heave")]
        [Description("Measured heave")]
        public Length Heave
        {
            get { return Son1DataSentence.Heave; }
        }

        [Category("Data")]
        [DisplayName("Pitch")]
        [Description("Measured pitch")]
        public Angle Pitch
        {
            get { return Son1DataSentence.Pitch; }
        }

        [Category("Data")]
        [DisplayName("Roll")]
        [Description("Measured roll")]
        public Angle Roll
        {
            get { return Son1DataSentence.Roll; }
        }

        [Category("Data")]
        [DisplayName("Heading")]
        [Description("Measured heading")]
        public Angle Heading
        {
            get { return Son1DataSentence.Heading; }
        }

        /// <summary>
        /// Passes the sentence's status text through unchanged.
        /// </summary>
        [Category("Data")]
        [DisplayName("Status")]
        [Description("data status")]
        public string Status
        {
            get { return Son1DataSentence.Status; }
        }
    }
}
