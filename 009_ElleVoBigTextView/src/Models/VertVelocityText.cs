/*
 * Shows vertical speed twice, as up and as down, both taken from the single up speed passed to
 * UpdateData.
 */
using ElleVo.Common.Units;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;

namespace ElleVo.BigTextView.Models
{
    public class VertVelocityText : TextItem
    {
        private readonly TextItem<Speed> upVelocityText;
        private readonly TextItem<Speed> downVelocityText;

        public VertVelocityText(IUniqueName item) : base(item)
        {
            upVelocityText = new TextItem<Speed>(UniqueName.CreateForNamespace(item.Id, "Up"), o => o.ToSpeedDisplayString());
            downVelocityText = new TextItem<Speed>(UniqueName.CreateForNamespace(item.Id, "Down"), o => o.ToSpeedDisplayString());

            AddItem(upVelocityText);
            AddItem(downVelocityText);
        }

        public void UpdateData(System.TimeSpan systemTime, Speed speedUp)
        {
            upVelocityText.UpdateData(systemTime, speedUp);
            // Down is not supplied separately; it is the Inverse of the up speed, so both children
            // reflect the same measurement.
            downVelocityText.UpdateData(systemTime, speedUp.Inverse());
        }
    }
}
