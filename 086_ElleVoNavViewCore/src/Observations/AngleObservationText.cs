/*
 * Displays an angle observation as two text rows: the angle and its sigma, both formatted by
 * ToDisplayAngleString. The constructor builds and registers both rows, and UpdateData copies each
 * new observation's values into them, stamped with its SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    public class AngleObservationText : ObservationText<AngleObservation>
    {
        readonly TextItem<Angle> angleText;
        readonly TextItem<Angle> angleSigmaText;

        public AngleObservationText(TextItem parent)
            : base(parent)
        {
            angleText = new TextItem<Angle>(CreateUniqueName("Angle"),
                           o => o.ToDisplayAngleString());
            angleSigmaText = new TextItem<Angle>(CreateUniqueName("σ Angle"),
                           o => o.ToDisplayAngleString());

            AddItem(angleText);
            AddItem(angleSigmaText);
        }

        public override void UpdateData(AngleObservation observation)
        {
            // A null observation returns before the base call, so the base state and both rows
            // keep their last values.
            if (observation == null) { return; }
            base.UpdateData(observation);

            angleText.UpdateData(observation.SystemTime, observation.Angle);
            angleSigmaText.UpdateData(observation.SystemTime, observation.SigmaAngle);
        }
    }

}
