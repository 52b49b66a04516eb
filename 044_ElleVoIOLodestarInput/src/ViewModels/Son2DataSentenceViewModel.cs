/*
 * Shows a SON2 data sentence as read-only grid properties: time, attitude, heading variance and
 * status. It follows the same pattern as the SON1 view. Update accepts only SON2 sentences, and
 * each getter reads the current sentence through a private typed accessor at the moment it is
 * called.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.LodestarInput.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

using System.ComponentModel;

namespace ElleVo.IO.LodestarInput.ViewModels
{
    [DisplayName("SON2")]
    internal class Son2DataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The parameter has the same name as the SON2 type and the private accessor, but inside
        /// this constructor it refers to the argument.
        /// </summary>
        public Son2DataSentenceViewModel(Son2DataSentence Son2DataSentence)
            : base(Son2DataSentence, null)
        {
        }

        /// <summary>
        /// A sentence of any other type, including a SON1 one, leaves the displayed SON2 sentence
        /// in place.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is Son2DataSentence)
            {
                Son2DataSentence sentence = dataSentence as Son2DataSentence;
                if (sentence != null)
                {
                    DataSentence = sentence;
                }
            }
        }

        [Browsable(false)]
        public override string Name
        {
            get { return "SON2"; }
        }

        /// <summary>
        /// The public getters below all read through this cast, so they depend on DataSentence
        /// holding a SON2 sentence.
        /// </summary>
        private Son2DataSentence Son2DataSentence
        {
            get
            {
                return DataSentence as Son2DataSentence;
            }
        }

        /// <summary>
        /// Unlike the other values, the time is turned into text with its own ToString, so its
        /// display format is whatever that type produces.
        /// </summary>
        [Category("Data")]
        [DisplayName("UTC Time")]
        [Description("The UTC time extracted from the SON2 message")]
        public string MessageUtcTime
        {
            get { return Son2DataSentence.MessageUtcTime.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Pitch")]
        [Description("Measured pitch")]
        public Angle Pitch
        {
            get { return Son2DataSentence.Pitch; }
        }

        [Category("Data")]
        [DisplayName("Roll")]
        [Description("Measured roll")]
        public Angle Roll
        {
            get { return Son2DataSentence.Roll; }
        }

        [Category("Data")]
        [DisplayName("Heading")]
        [Description("Measured heading")]
        public Angle Heading
        {
            get { return Son2DataSentence.Heading; }
        }

        /// <summary>
        /// Heading variance is a plain double with no unit type, unlike the angles above.
        /// </summary>
        [Category("Data")]
        [DisplayName("Heading Variance")]
        [Description("Heading variance")]
        public double HeadingVariance
        {
            get { return Son2DataSentence.HeadingVariance; }
        }

        [Category("Data")]
        [DisplayName("Status")]
        [Description("Data status")]
        public string Status
        {
            get { return Son2DataSentence.Status; }
        }
    }
}
