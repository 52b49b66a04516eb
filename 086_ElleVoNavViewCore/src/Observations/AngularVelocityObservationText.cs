/*
 * Shows an angular velocity observation as seven text rows: the reference frame, heading, pitch
 * and roll rates, and a sigma for each rate. The constructor builds and registers the rows once.
 * UpdateData writes each incoming observation's matching properties into them under a single
 * SystemTime. The velocity properties appear under the labels "Heading rate", "Pitch rate" and
 * "Roll rate".
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    /// <summary>
    /// No access modifier is given, so the class is internal to its assembly.
    /// </summary>
    class AngularVelocityObservationText : ObservationText<AngularVelocityObservation>
    {
        readonly TextItem<ReferenceFrame> referenceFrameText;
        readonly TextItem<AngularVelocity> headingVelocityText;
        readonly TextItem<AngularVelocity> pitchVelocityText;
        readonly TextItem<AngularVelocity> rollVelocityText;
        readonly TextItem<AngularVelocity> headingVelocitySigmaText;
        readonly TextItem<AngularVelocity> pitchVelocitySigmaText;
        readonly TextItem<AngularVelocity> rollVelocitySigmaText;

        public AngularVelocityObservationText(TextItem parent)
            : base(parent)
        {
            // ReferenceFrame is rendered with plain ToString, and every rate row uses
            // ToDisplayString.
            referenceFrameText = new TextItem<ReferenceFrame>(CreateUniqueName("ReferenceFrame", "Reference Frame"),
               o => o.ToString());
            headingVelocityText = new TextItem<AngularVelocity>(CreateUniqueName("HeadingVelocity", "Heading rate"),
                           o => o.ToDisplayString());
            pitchVelocityText = new TextItem<AngularVelocity>(CreateUniqueName("PitchVelocity", "Pitch rate"),
                           o => o.ToDisplayString());
            rollVelocityText = new TextItem<AngularVelocity>(CreateUniqueName("RollVelocity", "Roll rate"),
                           o => o.ToDisplayString());
            // Sigma rows share the value formatter, so each sigma is formatted the same way as the
            // rate it qualifies.
            headingVelocitySigmaText = new TextItem<AngularVelocity>(CreateUniqueName("HeadingVelocitySigma", "σ Heading rate"),
                           o => o.ToDisplayString());
            pitchVelocitySigmaText = new TextItem<AngularVelocity>(CreateUniqueName("PitchVelocitySigma", "σ Pitch rate"),
                           o => o.ToDisplayString());
            rollVelocitySigmaText = new TextItem<AngularVelocity>(CreateUniqueName("RollVelocitySigma", "σ Roll rate"),
                           o => o.ToDisplayString());

            // Rates are registered before their sigmas. Every field assigned above needs a
            // matching AddItem here to be registered.
            AddItem(referenceFrameText);
            AddItem(headingVelocityText);
            AddItem(pitchVelocityText);
            AddItem(rollVelocityText);
            AddItem(headingVelocitySigmaText);
            AddItem(pitchVelocitySigmaText);
            AddItem(rollVelocitySigmaText);
        }

        public override void UpdateData(AngularVelocityObservation observation)
        {
            // A null observation is ignored before the base update, so every row keeps its
            // previous text.
            if (observation == null) { return; }
            base.UpdateData(observation);

            // All seven rows get the same SystemTime.
            referenceFrameText.UpdateData(observation.SystemTime, observation.ReferenceFrame);
            headingVelocityText.UpdateData(observation.SystemTime, observation.HeadingVelocity);
            pitchVelocityText.UpdateData(observation.SystemTime, observation.PitchVelocity);
            rollVelocityText.UpdateData(observation.SystemTime, observation.RollVelocity);
            headingVelocitySigmaText.UpdateData(observation.SystemTime, observation.HeadingVelocitySigma);
            pitchVelocitySigmaText.UpdateData(observation.SystemTime, observation.PitchVelocitySigma);
            rollVelocitySigmaText.UpdateData(observation.SystemTime, observation.RollVelocitySigma);
        }
    }

}
