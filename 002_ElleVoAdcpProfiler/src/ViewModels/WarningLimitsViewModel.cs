/*
 * Edits WarningLimits on a copy. The two velocity setters change only the copy, SaveChanges writes
 * it into the original, and RevertChanges copies the original back over it.
 */
namespace ElleVo.AdcpProfiler.ViewModels
{
    using ElleVo.AdcpProfiler.Models;
    using ElleVo.Common.Units;
    using ElleVo.Framework;

    internal class WarningLimitsViewModel : SaveableScreen
    {
        private readonly WarningLimits model;

        private WarningLimits local;

        public WarningLimitsViewModel(WarningLimits limits, DialogButtons buttons = default(DialogButtons))
            : base(buttons)
        {
            this.model = limits;
            // A separate instance, so edits leave the passed limits untouched until SaveChanges
            // runs.
            this.local = new WarningLimits(limits);
        }

        public Speed WarningVelocity
        {
            get
            {
                return this.local.WarningVelocity;
            }
            set
            {
                this.local.WarningVelocity = value;
                this.NotifyOfPropertyChange("WarningVelocity");
            }
        }

        public Speed MaxVelocity
        {
            get
            {
                return this.local.MaxVelocity;
            }
            set
            {
                this.local.MaxVelocity = value;
                this.NotifyOfPropertyChange("MaxVelocity");
            }
        }

        public override bool HasChanges()
        {
            return !this.local.Equals(this.model);
        }

        public override void SaveChanges()
        {
            model.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            this.local.UpdateFrom(this.model);
            // The copy is overwritten without going through the setters, which normally raise the
            // notifications, so Refresh re-notifies every bound property.
            this.Refresh();
        }
    }
}
