/*
 * Displays a pressure observation as two text rows, the pressure and its sigma, each formatted by
 * ToPressureDisplayString. The constructor builds and registers the rows. UpdateData writes the
 * observation's Pressure and SigmaPressure into them with its SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    public class PressureObservationText : ObservationText<PressureObservation>
    {
        readonly TextItem<Pressure> pressureText;
        readonly TextItem<Pressure> pressureSigmaText;

        public PressureObservationText(TextItem parent)
            : base(parent)
        {
            pressureText = new TextItem<Pressure>(CreateUniqueName("Pressure"),
                           o => o.ToPressureDisplayString());
            pressureSigmaText = new TextItem<Pressure>(CreateUniqueName("σ Pressure"),
                           o => o.ToPressureDisplayString());

            AddItem(pressureText);
            AddItem(pressureSigmaText);
        }

        public override void UpdateData(PressureObservation observation)
        {
            // Null input returns before base.UpdateData, so neither the base state nor the two
            // rows change.
            if (observation == null) { return; }
            base.UpdateData(observation);

            pressureText.UpdateData(observation.SystemTime, observation.Pressure);
            pressureSigmaText.UpdateData(observation.SystemTime, observation.SigmaPressure);
        }
    }

}
