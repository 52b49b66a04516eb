/*
 * Displays a density observation as a value row and a sigma row, both formatted by
 * ToDensityDisplayString. The constructor creates and registers the two rows, and UpdateData fills
 * them from each observation using its SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    public class DensityObservationText : ObservationText<DensityObservation>
    {
        readonly TextItem<Density> densityText;
        readonly TextItem<Density> densitySigmaText;

        public DensityObservationText(TextItem parent)
            : base(parent)
        {
            densityText = new TextItem<Density>(CreateUniqueName("Density"),
                           o => o.ToDensityDisplayString());
            densitySigmaText = new TextItem<Density>(CreateUniqueName("σ Density"),
                           o => o.ToDensityDisplayString());

            AddItem(densityText);
            AddItem(densitySigmaText);
        }

        public override void UpdateData(DensityObservation observation)
        {
            // Returning before base.UpdateData on null leaves the base state and both rows
            // untouched.
            if (observation == null) { return; }
            base.UpdateData(observation);

            densityText.UpdateData(observation.SystemTime, observation.Density);
            densitySigmaText.UpdateData(observation.SystemTime, observation.SigmaDensity);
        }
    }

}
