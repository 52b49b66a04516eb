/*
 * Edits a sensor's mounting offsets and rotations in a dialog, using working copies so the
 * MountingData object is touched only on save. The constructor loads the copies through
 * RevertChanges. HasChanges compares the six working values with the stored ones, SaveChanges
 * writes them back, and RevertChanges reloads them. Every property setter raises a property-change
 * notification, so bound views refresh after a load or revert.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Sensors;

namespace ElleVo.NaviewCore.Sensors.ViewModels
{
    public class MountingDataViewModel : SaveableScreen
    {
        private readonly MountingData mountingData;

        /// <summary>
        /// The dialog shows OK and Cancel unless other buttons are passed; they go to the
        /// SaveableScreen base.
        /// </summary>
        public MountingDataViewModel(MountingData mountingData, DialogButtons buttons = DialogButtons.OK | DialogButtons.Cancel) : base(buttons)
        {
            this.mountingData = mountingData;
            // Must come after mountingData is assigned, because RevertChanges reads from it.
            RevertChanges();
        }

        public Length XOffset
        {
            get { return xOffset; }
            set { xOffset = value; NotifyOfPropertyChange(nameof(XOffset)); }
        }
        private Length xOffset;

        public Length YOffset
        {
            get { return yOffset; }
            set { yOffset = value; NotifyOfPropertyChange(nameof(YOffset)); }
        }
        private Length yOffset;

        public Length ZOffset
        {
            get { return zOffset; }
            set { zOffset = value; NotifyOfPropertyChange(nameof(ZOffset)); }
        }
        private Length zOffset;

        public Angle XRotation
        {
            get { return xRotation; }
            set { xRotation = value; NotifyOfPropertyChange(nameof(XRotation)); }
        }
        private Angle xRotation;

        public Angle YRotation
        {
            get { return yRotation; }
            set { yRotation = value; NotifyOfPropertyChange(nameof(YRotation)); }
        }
        private Angle yRotation;

        public Angle ZRotation
        {
            get { return zRotation; }
            set { zRotation = value; NotifyOfPropertyChange(nameof(ZRotation)); }
        }
        private Angle zRotation;

        /// <summary>
        /// True as soon as any one of the six values differs. Equality uses the Length and Angle !=
        /// operators.
        /// </summary>
        public override bool HasChanges()
        {
            return mountingData.XOffset != XOffset
                || mountingData.YOffset != YOffset
                || mountingData.ZOffset != ZOffset
                || mountingData.XRotation != XRotation
                || mountingData.YRotation != YRotation
                || mountingData.ZRotation != ZRotation;
        }

        /// <summary>
        /// All six values are written whether or not they changed.
        /// </summary>
        public override void SaveChanges()
        {
            mountingData.XOffset = XOffset;
            mountingData.YOffset = YOffset;
            mountingData.ZOffset = ZOffset;
            mountingData.XRotation = XRotation;
            mountingData.YRotation = YRotation;
            mountingData.ZRotation = ZRotation;
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so each value raises its change
        /// notification.
        /// </summary>
        public override void RevertChanges()
        {
            XOffset = mountingData.XOffset;
            YOffset = mountingData.YOffset;
            ZOffset = mountingData.ZOffset;
            XRotation = mountingData.XRotation;
            YRotation = mountingData.YRotation;
            ZRotation = mountingData.ZRotation;
        }
    }
}
