/*
 * Presents a BMT2 motion sentence as a set of read-only, categorised properties for a
 * property-grid style view. The wrapped sentence lives in the base class's DataSentence. Update
 * replaces it when a newer BMT2 sentence arrives, and every display property reads it back through
 * a private typed accessor. The properties form three groups: the raw update rate as formatted
 * text; the observed attitude, heave, angular rates and accelerations; and averaged rates and
 * accelerations. Each getter reads the current sentence on every call, so displayed values follow
 * the last accepted update without any copying or conversion in this class.
 */
using ElleVo.Common.Units;
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Tss.ViewModels
{
    /// <summary>
    /// Label shown for this view model type; it matches the value returned by Name below.
    /// </summary>
    [DisplayName("BMT2")]
    public class Bmt2DataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// Only hands the sentence to the base class; nothing else is set up here, so every
        /// property below reads whatever the base holds in DataSentence.
        /// </summary>
        public Bmt2DataSentenceViewModel(Bmt2DataSentence bmt1DataSentence) : base(bmt1DataSentence)
        {

        }

        /// <summary>
        /// Swaps in the new sentence only when it is a Bmt2DataSentence; any other sentence type,
        /// or null, fails the pattern match and is ignored, leaving the previously shown values in
        /// place.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {

            if (dataSentence is Bmt2DataSentence Bmt2)
            {
                DataSentence = Bmt2;
            }
        }

        /// <summary>
        /// Browsable(false) keeps Name out of the property grid, so the grid lists only the
        /// categorised properties below.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "BMT2"; } }


        /// <summary>
        /// Typed view of the base DataSentence; the as-cast yields null rather than throwing if
        /// another type is held, and the getters below dereference it without a check, so they need
        /// a Bmt2DataSentence to be present. Update never assigns anything else.
        /// </summary>
        private Bmt2DataSentence Bmt2DataSentence
        {
            get { return DataSentence as Bmt2DataSentence; }
        }

        #region Properties: BMT2 (Raw)

        /// <summary>
        /// Returned as text with one decimal place, so 9.96 becomes "10.0" and 20 becomes "20.0";
        /// unlike the other properties it is not a unit-typed value.
        /// </summary>
        [Category("BMT2")]
        [DisplayName("Update Rate (Hz)")]
        [Description("Message input rate")]
        public string UpdateRate
        {
            get { return Bmt2DataSentence.UpdateRate.ToString("0.0"); }
        }
        #endregion

        #region Properties: Observed

        /// <summary>
        /// Observed values are the sentence's own unit-typed fields, returned with no scaling or
        /// sign change here.
        /// </summary>
        [Category("Observed")]
        [DisplayName("Roll")]
        [Description("BMT2 Roll, postive starboard down")]
        public Angle Roll
        {
            get { return Bmt2DataSentence.Roll; }
        }

        [Category("Observed")]
        [DisplayName("Pitch")]
        [Description("BMT2 Pitch, positive bow up")]
        public Angle Pitch
        {
            get { return Bmt2DataSentence.Pitch; }
        }

        [Category("Observed")]
        [DisplayName("Heading")]
        [Description("BMT2 Heading")]
        public Angle Heading
        {
            get { return Bmt2DataSentence.Heading; }
        }

        [Category("Observed")]
        [DisplayName("Heave")]
        [Description("BMT2 Heave, positive up")]
        public Length Heave
        {
            get { return Bmt2DataSentence.Heave; }
        }


        /// <summary>
        /// Roll, pitch and yaw rates map to the sentence's X, Y and Z angular rate axes
        /// respectively; each Description records that axis's sign convention.
        /// </summary>
        [Category("Observed")]
        [DisplayName("Roll Rate")]
        [Description("BMT2 reference frame Angular Rate X, roll, positive starboard down")]
        public AngularVelocity RollRate
        {
            get { return Bmt2DataSentence.AngularRateX; }
        }

        [Category("Observed")]
        [DisplayName("Pitch Rate")]
        [Description("BMT2 reference frame Angular Rate Y, pitch, positive bow down")]
        public AngularVelocity PitchRate
        {
            get { return Bmt2DataSentence.AngularRateY; }
        }

        [Category("Observed")]
        [DisplayName("Yaw Rate")]
        [Description("BMT2 reference frame Angular Rate Z, yaw, positive bow to port")]
        public AngularVelocity YawRate
        {
            get { return Bmt2DataSentence.AngularRateZ; }
        }

        /// <summary>
        /// Uncorrected linear accelerations map X to fore/aft, Y to port/starboard and Z to
        /// up/down; the corrected set further down uses the same axis mapping.
        /// </summary>
        [Category("Observed")]
        [DisplayName("F/A Uncorr'd Accel")]
        [Description("BMT2 reference frame Linear Acceleration X, fore/aft, positive forward")]
        public LinearAcceleration ForeAftAcceleration
        {
            get { return Bmt2DataSentence.LinearAccelerationX; }
        }

        [Category("Observed")]
        [DisplayName("P/S Uncorr'd Accel")]
        [Description("BMT2 reference frame Linear Acceleration Y, port/stbd, positive port")]
        public LinearAcceleration PortStbdAcceleration
        {
            get { return Bmt2DataSentence.LinearAccelerationY; }
        }

        [Category("Observed")]
        [DisplayName("U/D Uncorr'd Accel")]
        [Description("BMT2 reference frame Linear Acceleration Z, up/down, positive up")]
        public LinearAcceleration UpDownAcceleration
        {
            get { return Bmt2DataSentence.LinearAccelerationZ; }
        }

        /// <summary>
        /// Gravity-corrected counterparts of the three accelerations above, read from separate
        /// sentence fields rather than derived in this class.
        /// </summary>
        [Category("Observed")]
        [DisplayName("F/A Corr'd Accel")]
        [Description("BMT2 reference frame Linear Acceleration X corrected for gravity, fore/aft, positive forward")]
        public LinearAcceleration CorrectedForeAftAcceleration
        {
            get { return Bmt2DataSentence.CorrectedLinearAccelerationX; }
        }

        [Category("Observed")]
        [DisplayName("P/S Corr'd Accel")]
        [Description("BMT2 reference frame Linear Acceleration Y corrected for gravity, port/stbd, positive port")]
        public LinearAcceleration CorrectedPortStbdAcceleration
        {
            get { return Bmt2DataSentence.CorrectedLinearAccelerationY; }
        }

        [Category("Observed")]
        [DisplayName("U/D Corr'd Accel")]
        [Description("BMT2 reference frame Linear Acceleration Z corrected for gravity, up/down, positive up")]
        public LinearAcceleration CorrectedUpDownAcceleration
        {
            get { return Bmt2DataSentence.CorrectedLinearAccelerationZ; }
        }
        #endregion

        #region Properties: Calculated averages

        /// <summary>
        /// Averages are computed in the sentence, and these getters only read them. Their display
        /// names repeat those in the Observed category, so the Category attribute is what tells
        /// them apart in the grid.
        /// </summary>
        [Category("Calculated Averages")]
        [DisplayName("Roll Rate")]
        [Description("BMT2 reference frame average  Angular Velocity X, roll, positive starboard down")]
        public AngularVelocity AverageRollRate
        {
            get { return Bmt2DataSentence.AverageAngularRateX; }
        }

        [Category("Calculated Averages")]
        [DisplayName("Pitch Rate")]
        [Description("BMT2 reference frame average Angular Velocity Y, pitch, positive bow down")]
        public AngularVelocity AveragePitchRate
        {
            get { return Bmt2DataSentence.AverageAngularRateY; }
        }

        [Category("Calculated Averages")]
        [DisplayName("Yaw Rate")]
        [Description("BMT2 reference frame average Angular Velocity Z, yaw, positive bow to port")]
        public AngularVelocity AverageYawRate
        {
            get { return Bmt2DataSentence.AverageAngularRateZ; }
        }

        /// <summary>
        /// Angular accelerations are exposed only as averages; this view model has no observed
        /// counterpart for them.
        /// </summary>
        [Category("Calculated Averages")]
        [DisplayName("Roll Acceleration")]
        [Description("BMT2 reference frame average  Angular Acceleration X, roll, positive starboard down")]
        public AngularAcceleration AverageRollAcceleration
        {
            get { return Bmt2DataSentence.AverageAngularAccelerationX; }
        }

        [Category("Calculated Averages")]
        [DisplayName("Pitch Acceleration")]
        [Description("BMT2 reference frame average Angular Acceleration Y, pitch, positive bow down")]
        public AngularAcceleration AveragePitchAcceleration
        {
            get { return Bmt2DataSentence.AverageAngularAccelerationY; }
        }

        [Category("Calculated Averages")]
        [DisplayName("Yaw Acceleration")]
        [Description("BMT2 reference frame average Angular Acceleration Z, yaw, positive bow to port")]
        public AngularAcceleration AverageYawAcceleration
        {
            get { return Bmt2DataSentence.AverageAngularAccelerationZ; }
        }
        /// <summary>
        /// These read the sentence's AverageLinearAcceleration X, Y and Z fields and present them
        /// under the corrected-acceleration labels.
        /// </summary>
        [Category("Calculated Averages")]
        [DisplayName("F/A Corr'd Accel")]
        [Description("BMT2 reference frame average Linear Acceleration X corrected for gravity, fore/aft, positive forward")]
        public LinearAcceleration AverageCorrectedForeAftAcceleration
        {
            get { return Bmt2DataSentence.AverageLinearAccelerationX; }
        }

        [Category("Calculated Averages")]
        [DisplayName("P/S Corr'd Accel")]
        [Description("BMT2 reference frame average Linear Acceleration Y corrected for gravity, port/stbd, positive port")]
        public LinearAcceleration AverageCorrectedPortStbdAcceleration
        {
            get { return Bmt2DataSentence.AverageLinearAccelerationY; }
        }

        /// <summary>
        /// Z axis, up/down, completes the averaged set; like the others it is read fresh from the
        /// current sentence on each access.
        /// </summary>
        [Category("Calculated Averages")]
        [DisplayName("U/D Corr'd Accel")]
        [Description("BMT2 reference frame average Linear Acceleration Z corrected for gravity, up/down, positive up")]
        public LinearAcceleration AverageCorrectedUpDownAcceleration
        {
            get { return Bmt2DataSentence.AverageLinearAccelerationZ; }
        }
        #endregion






    }
}
