/*
 * Shows a vertical velocity observation through one vertical velocity row, fed only with the Z
 * component and the system time.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;

    internal class VelocityVerticalObservationText: ObservationText<VelocityVerticalObservation>
    {
        private readonly VertVelocityText vertVelocityText;
        public VelocityVerticalObservationText(TextItem parent) : base(parent)
        {
            // As in the horizontal case, the name is built by UniqueName.CreateForNamespace from
            // parent.Id, not by CreateUniqueName.
            vertVelocityText = new VertVelocityText(UniqueName.CreateForNamespace(parent.Id, "VelocityVerticalObservation","Velocity Vertical"));
            AddItem(vertVelocityText);
        }

        public override void UpdateData(VelocityVerticalObservation observation)
        {
            if(null == observation)
            {
                return;
            }
            
            // The base update comes before the row update; a null input returns earlier and skips
            // both.
            base.UpdateData(observation);
            vertVelocityText.UpdateData(observation.SystemTime, observation.VelocityZ);
        }
    }
}
