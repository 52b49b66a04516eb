/*
 * Presents the most recent BMT1 sentence as read-only text properties for a property-grid style
 * display, all under the BMT1 category. Update replaces the held sentence only when a BMT1
 * sentence arrives. Every getter reads through a private accessor that casts the base DataSentence
 * to the BMT1 type, so the values always come from the sentence held at the moment of reading.
 */
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Tss.ViewModels
{
    [DisplayName("BMT1")]
    public class Bmt1DataSentenceViewModel : DataSentenceViewModel
    {
        public Bmt1DataSentenceViewModel(Bmt1DataSentence bmt1) :
            base(bmt1)
        {
        }

        /// <summary>
        /// Any other sentence type is ignored, so the view keeps the last BMT1 sentence.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is Bmt1DataSentence bmt1)
            {
                // Only the reference changes; the getters read the new sentence on their next
                // call.
                DataSentence = bmt1;
            }
        }

        /// <summary>
        /// Hidden from the property display so the fixed name does not appear among the sentence
        /// fields.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "BMT1"; } }

        /// <summary>
        /// Yields null if the base holds a sentence of another type or none; each getter below
        /// would then throw NullReferenceException rather than show a blank.
        /// </summary>
        private Bmt1DataSentence Bmt1DataSentence
        {
            get { return DataSentence as Bmt1DataSentence; }
        }

        #region Properties: BMT1

        [Category("BMT1")]
        [DisplayName("Roll")]
        public string Roll
        {
            // Each value is turned into text by its own ToString, with no unit or fixed precision
            // added here.
            get { return Bmt1DataSentence.Roll.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Pitch")]
        public string Pitch
        {
            get { return Bmt1DataSentence.Pitch.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Heading")]
        public string Heading
        {
            get { return Bmt1DataSentence.Heading.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Heave")]
        public string Heave
        {
            get { return Bmt1DataSentence.Heave.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Angular Rate X")]
        public string AngularRateX
        {
            get { return Bmt1DataSentence.AngularRateX.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Angular Rate Y")]
        public string AngularRateY
        {
            get { return Bmt1DataSentence.AngularRateY.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Angular Rate Z")]
        public string AngularRateZ
        {
            get { return Bmt1DataSentence.AngularRateZ.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Linear Acceleration X")]
        public string LinearAccelerationX
        {
            get { return Bmt1DataSentence.LinearAccelerationX.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Linear Acceleration Y")]
        public string LinearAccelerationY
        {
            get { return Bmt1DataSentence.LinearAccelerationY.ToString(); }
        }

        [Category("BMT1")]
        [DisplayName("Linear Acceleration Z")]
        public string LinearAccelerationZ
        {
            get { return Bmt1DataSentence.LinearAccelerationZ.ToString(); }
        }
        #endregion
    }
}
