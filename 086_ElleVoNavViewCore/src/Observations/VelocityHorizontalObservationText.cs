/*
 * Shows a horizontal velocity observation through one composite velocity row, fed with the X and Y
 * components and the observation's system time.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    internal class VelocityHorizontalObservationText: ObservationText<VelocityHorizontalObservation>
    {
        private readonly HorzVelocityText horzVelocityText;

        public VelocityHorizontalObservationText(TextItem parent) : base(parent)
        {
            // The row's name comes from UniqueName.CreateForNamespace keyed on parent.Id rather
            // than from CreateUniqueName.
            horzVelocityText = new HorzVelocityText(UniqueName.CreateForNamespace(parent.Id, "VelocityHorizontalObservation","Velocity Horizontal"));
            AddItem(horzVelocityText);
        }

        public override void UpdateData(VelocityHorizontalObservation observation)
        {
            if(null == observation)
            {
                return;
            }
            
            base.UpdateData(observation);
            // The observation carries no angle, so Angle.Empty is passed in its place.
            horzVelocityText.UpdateData(observation.SystemTime, observation.VelocityX, observation.VelocityY, Angle.Empty);
        }
    }
}
