/*
 * Presents the most recent TSS Custom sentence as read-only text properties under one category:
 * roll, pitch, yaw, surge, sway, heave, acceleration on three axes, and status. Update swaps in a
 * new sentence only when it is a TSS Custom sentence, so sentences of other types leave the
 * display on the last one. All getters read through a private typed accessor that casts the base
 * DataSentence.
 */
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Tss.ViewModels
{
    [DisplayName("TSS Custom")]
    public class TssCustomDataSentenceViewModel : DataSentenceViewModel
    {
        public TssCustomDataSentenceViewModel(TssCustomDataSentence tssCustom) :
            base(tssCustom)
        {
        }

        /// <summary>
        /// Any other sentence type is ignored, so the view keeps the last TSS Custom sentence.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is TssCustomDataSentence tssCustom)
            {
                DataSentence = tssCustom;
            }
        }

        /// <summary>
        /// Hidden from the property display so that only sentence fields are listed.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "TSS Custom"; } }

        /// <summary>
        /// Null when the held sentence is of another type; every getter below then throws
        /// NullReferenceException.
        /// </summary>
        private TssCustomDataSentence TssCustomDataSentence
        {
            get { return DataSentence as TssCustomDataSentence; }
        }

        #region Properties: TSS Custom

        [Category("TSS Custom")]
        [DisplayName("Roll")]
        public string Roll
        {
            // Numeric fields get no unit or rounding here; each is converted by its own ToString.
            get { return TssCustomDataSentence.Roll.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Pitch")]
        public string Pitch
        {
            get { return TssCustomDataSentence.Pitch.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Yaw")]
        public string Yaw
        {
            get { return TssCustomDataSentence.Yaw.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Surge")]
        public string Surge
        {
            get { return TssCustomDataSentence.Surge.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Sway")]
        public string Sway
        {
            get { return TssCustomDataSentence.Sway.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Heave")]
        public string Heave
        {
            get { return TssCustomDataSentence.Heave.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Acceleration X")]
        public string AccelerationX
        {
            // Acceleration X, Y and Z each read their own field; nothing is combined here.
            get { return TssCustomDataSentence.AccelerationX.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Acceleration Y")]
        public string AccelerationY
        {
            get { return TssCustomDataSentence.AccelerationY.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Acceleration Z")]
        public string AccelerationZ
        {
            get { return TssCustomDataSentence.AccelerationZ.ToString(); }
        }

        [Category("TSS Custom")]
        [DisplayName("Status")]
        public string TssStatus
        {
            // The status is already a string and is returned unchanged.
            get { return TssCustomDataSentence.TssStatus; }
        }
        #endregion
    }
}
