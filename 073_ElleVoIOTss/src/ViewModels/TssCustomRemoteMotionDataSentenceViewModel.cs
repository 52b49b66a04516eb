/*
 * Presents the most recent TSS custom remote motion sentence as read-only text properties under a
 * single category: roll, pitch, heave, remote heave, the three deltas, and linear velocity,
 * angular rate and linear acceleration on X, Y and Z. The sentence comes from the remote motion
 * decode path, which passes the configured body axes and heave sense into its creation. Update
 * accepts only sentences of this type, and the getters read through a private typed accessor over
 * the base DataSentence.
 */
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Tss.ViewModels
{
    [DisplayName("TSS Custom Remote Motion")]
    public class TssCustomRemoteMotionDataSentenceViewModel : DataSentenceViewModel
    {
        public TssCustomRemoteMotionDataSentenceViewModel(TssCustomRemoteMotionDataSentence tssCustomRemoteMotion) :
            base(tssCustomRemoteMotion)
        {
        }

        /// <summary>
        /// Any other sentence type is ignored, so the view keeps the last TSS Custom Remote Motion sentence.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is TssCustomRemoteMotionDataSentence tssCustomRemoteMotion)
            {
                // Only the reference changes; the getters read the new values on their next call.
                DataSentence = tssCustomRemoteMotion;
            }
        }

        /// <summary>
        /// Hidden from the property display; the name matches the class display name.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "TSS Custom Remote Motion"; } }

        /// <summary>
        /// Null when the held sentence is of another type; every getter below would then throw
        /// NullReferenceException instead of showing a blank.
        /// </summary>
        private TssCustomRemoteMotionDataSentence TssCustomRemoteMotionDataSentence
        {
            get { return DataSentence as TssCustomRemoteMotionDataSentence; }
        }

        #region Properties: TSS Custom Remote Motion

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Roll")]
        public string Roll
        {
            // Each numeric value is turned into text by its own ToString; no unit, rounding or
            // axis change is applied here.
            get { return TssCustomRemoteMotionDataSentence.Roll.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Pitch")]
        public string Pitch
        {
            get { return TssCustomRemoteMotionDataSentence.Pitch.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Heave")]
        public string Heave
        {
            get { return TssCustomRemoteMotionDataSentence.Heave.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Remote Heave")]
        public string RemoteHeave
        {
            // Read from its own field on the sentence rather than computed here from Heave and the
            // deltas.
            get { return TssCustomRemoteMotionDataSentence.RemoteHeave.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Delta X")]
        public string DeltaX
        {
            // Delta X, Y and Z are shown exactly as the sentence holds them.
            get { return TssCustomRemoteMotionDataSentence.DeltaX.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Delta Y")]
        public string DeltaY
        {
            get { return TssCustomRemoteMotionDataSentence.DeltaY.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Delta Z")]
        public string DeltaZ
        {
            get { return TssCustomRemoteMotionDataSentence.DeltaZ.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Linear Velocity X")]
        public string LinearVelocityX
        {
            // Velocity, angular rate and acceleration each keep one property per axis, read
            // straight from the sentence.
            get { return TssCustomRemoteMotionDataSentence.LinearVelocityX.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Linear Velocity Y")]
        public string LinearVelocityY
        {
            get { return TssCustomRemoteMotionDataSentence.LinearVelocityY.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Linear Velocity Z")]
        public string LinearVelocityZ
        {
            get { return TssCustomRemoteMotionDataSentence.LinearVelocityZ.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Angular Rate X")]
        public string AngularRateX
        {
            // The angular rate and linear acceleration properties use the same names as in the
            // BMT1 view, so both displays list them alike.
            get { return TssCustomRemoteMotionDataSentence.AngularRateX.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Angular Rate Y")]
        public string AngularRateY
        {
            get { return TssCustomRemoteMotionDataSentence.AngularRateY.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Angular Rate Z")]
        public string AngularRateZ
        {
            get { return TssCustomRemoteMotionDataSentence.AngularRateZ.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Linear Acceleration X")]
        public string LinearAccelerationX
        {
            get { return TssCustomRemoteMotionDataSentence.LinearAccelerationX.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Linear Acceleration Y")]
        public string LinearAccelerationY
        {
            get { return TssCustomRemoteMotionDataSentence.LinearAccelerationY.ToString(); }
        }

        [Category("TSS Custom Remote Motion")]
        [DisplayName("Linear Acceleration Z")]
        public string LinearAccelerationZ
        {
            get { return TssCustomRemoteMotionDataSentence.LinearAccelerationZ.ToString(); }
        }
        #endregion
    }
}
