/*
 * Displays a force observation as a value row and a sigma row, both formatted by
 * ToForceDisplayString. The constructor registers the two rows, and UpdateData fills them from
 * each observation, stamped with its SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    public class ForceObservationText : ObservationText<ForceObservation>
    {
        readonly TextItem<Force> forceText;
        readonly TextItem<Force> forceSigmaText;

        public ForceObservationText(TextItem parent)
            : base(parent)
        {
            forceText = new TextItem<Force>(CreateUniqueName("Force"),
                           o => o.ToForceDisplayString());
            forceSigmaText = new TextItem<Force>(CreateUniqueName("σ Force"),
                           o => o.ToForceDisplayString());

            AddItem(forceText);
            AddItem(forceSigmaText);
        }

        public override void UpdateData(ForceObservation observation)
        {
            // A null observation is dropped before the base update, so both rows keep their last
            // values.
            if (observation == null) { return; }
            base.UpdateData(observation);

            forceText.UpdateData(observation.SystemTime, observation.Force);
            forceSigmaText.UpdateData(observation.SystemTime, observation.SigmaForce);
        }
    }

}
