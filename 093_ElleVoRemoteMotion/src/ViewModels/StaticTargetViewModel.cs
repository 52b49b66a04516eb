/*
 * Edit model for a static remote target that holds a fixed lever-arm vector beside the base
 * fields, loading it from the model, comparing it to detect changes and writing it back on save.
 */
using ElleVo.Framework;
using ElleVo.RemoteMotion.Models;
using ElleVo.Common.Coordinates;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.RemoteMotion.ViewModels
{
    class StaticTargetViewModel : RemoteTargetViewModel
    {
        public StaticTargetViewModel(StaticTarget staticTarget)
            : base(staticTarget)
        {
            UpdateFromModel(staticTarget);
        }

        public StaticTarget StaticTarget { get { return base.remoteTarget as StaticTarget; } }

        Engineering3D leverArm;
        public Engineering3D LeverArm
        {
            get { return leverArm; }
            // Stores a new Engineering3D built from the value rather than the passed instance, and
            // raises the notification on every set, even when unchanged.
            set { leverArm = new Engineering3D(value); NotifyOfPropertyChange("LeverArm"); }
        }

        void UpdateFromModel(StaticTarget value)
        {
            LeverArm = value.LeverArm;
        }
        /// <summary>
        /// A target of another subtype always counts as changed; otherwise the base fields or the
        /// lever arm must differ.
        /// </summary>
        public override bool HasRemoteTargetChanged(RemoteTarget value)
        {
            if (!(value is StaticTarget))
            {
                return true;
            }
            return base.HasRemoteTargetChanged(value) || (StaticTarget.LeverArm != (value as StaticTarget).LeverArm);
        }

        public override bool HasChanges()
        {
            return base.HasChanges() || (StaticTarget.LeverArm != LeverArm);

        }
        public override void SaveChanges()
        {
            StaticTarget.Update(Name, Description, LeverArm, this.BodyLinearZVelocityRmsSamplePeriod);
        }

        public override void RevertChanges()
        {
            // This class's field is reset from the model before the base fields are reverted.
            UpdateFromModel(StaticTarget);
            base.RevertChanges();
        }
    }
}
