/*
 * Shows a conductivity observation as two text rows, the measured conductivity and its sigma. Both
 * use the same display conversion and are refreshed together from one observation.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    internal class ConductivityObservationText: ObservationText<ConductivityObservation>
    {
        readonly TextItem<Conductivity> temperatureText;
        readonly TextItem<Conductivity> sigmaConductivityText;

        public ConductivityObservationText(TextItem parent) : base(parent)
        {
            temperatureText = new TextItem<Conductivity>(CreateUniqueName("Conductivity", "Conductivity"), (o) => o.ToConductivityDisplayString());
            sigmaConductivityText = new TextItem<Conductivity>(CreateUniqueName("StdConductivity", "Conductivity Accuracy"), (o) => o.ToConductivityDisplayString());

            // The value row is added before the accuracy row; both are private to this class and
            // are changed only through UpdateData.
            AddItem(temperatureText);
            AddItem(sigmaConductivityText);
        }

        public override void UpdateData(ConductivityObservation observation)
        {
            if (null == observation)
            {
                return;
            }
            
            // The base update runs first, then both rows get the observation's SystemTime, so they
            // share one timestamp; a null input returns earlier with nothing updated.
            base.UpdateData(observation);
            temperatureText.UpdateData(observation.SystemTime, observation.Conductivity);
            sigmaConductivityText.UpdateData(observation.SystemTime, observation.SigmaConductivity);
        }
    }
}
