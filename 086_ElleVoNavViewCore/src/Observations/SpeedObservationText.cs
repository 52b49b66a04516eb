/*
 * Shows a speed observation as a value row and a sigma row, both formatted by
 * ToSpeedDisplayString. The class has no access modifier, so it is internal. The constructor
 * registers the rows, and UpdateData fills them from each observation with its SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    class SpeedObservationText : ObservationText<SpeedObservation>
    {
        readonly TextItem<Speed> speedText;
        readonly TextItem<Speed> speedSigmaText;

        public SpeedObservationText(TextItem parent)
            : base(parent)
        {
            speedText = new TextItem<Speed>(CreateUniqueName("Speed"),
                           o => o.ToSpeedDisplayString());
            speedSigmaText = new TextItem<Speed>(CreateUniqueName("σ Speed"),
                           o => o.ToSpeedDisplayString());

            AddItem(speedText);
            AddItem(speedSigmaText);
        }

        public override void UpdateData(SpeedObservation observation)
        {
            // A null observation is ignored before the base call, so both rows keep their last
            // values.
            if (observation == null) { return; }
            base.UpdateData(observation);

            speedText.UpdateData(observation.SystemTime, observation.Speed);
            speedSigmaText.UpdateData(observation.SystemTime, observation.SigmaSpeed);
        }
    }

}
