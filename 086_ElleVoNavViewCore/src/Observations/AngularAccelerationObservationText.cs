/*
 * Presents an angular acceleration observation as seven text rows: the reference frame, heading,
 * pitch and roll accelerations, and a sigma for each of those three axes. The constructor creates
 * every row and registers it through AddItem. UpdateData then copies the matching observation
 * properties into the rows. Every row is stamped with the same SystemTime, so one update refreshes
 * the whole group together.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    class AngularAccelerationObservationText : ObservationText<AngularAccelerationObservation>
    {
        readonly TextItem<ReferenceFrame> referenceFrameText;
        readonly TextItem<AngularAcceleration> headingAccelerationText;
        readonly TextItem<AngularAcceleration> pitchAccelerationText;
        readonly TextItem<AngularAcceleration> rollAccelerationText;
        readonly TextItem<AngularAcceleration> headingAccelerationSigmaText;
        readonly TextItem<AngularAcceleration> pitchAccelerationSigmaText;
        readonly TextItem<AngularAcceleration> rollAccelerationSigmaText;

        public AngularAccelerationObservationText(TextItem parent)
            : base(parent)
        {
            // The reference frame is shown through its own ToString, while the acceleration rows
            // go through ToDisplayString. Each CreateUniqueName call passes a compact name and
            // then a spaced form of the same text.
            referenceFrameText = new TextItem<ReferenceFrame>(CreateUniqueName("ReferenceFrame", "Reference Frame"),
                o => o.ToString());
            headingAccelerationText = new TextItem<AngularAcceleration>(CreateUniqueName("HeadingAcceleration", "Heading acceleration"),
                           o => o.ToDisplayString());
            pitchAccelerationText = new TextItem<AngularAcceleration>(CreateUniqueName("PitchAcceleration", "Pitch acceleration"),
                           o => o.ToDisplayString());
            rollAccelerationText = new TextItem<AngularAcceleration>(CreateUniqueName("RollAcceleration", "Roll acceleration"),
                           o => o.ToDisplayString());
            // Sigma rows use the same formatter as the values, so an uncertainty is formatted
            // exactly like the quantity it belongs to.
            headingAccelerationSigmaText = new TextItem<AngularAcceleration>(CreateUniqueName("HeadingAccelerationSigma", "σ Heading acceleration"),
                           o => o.ToDisplayString());
            pitchAccelerationSigmaText = new TextItem<AngularAcceleration>(CreateUniqueName("PitchAccelerationSigma", "σ Pitch acceleration"),
                           o => o.ToDisplayString());
            rollAccelerationSigmaText = new TextItem<AngularAcceleration>(CreateUniqueName("RollAccelerationSigma", "σ Roll acceleration"),
                           o => o.ToDisplayString());

            // Value rows are added first, then sigma rows. A field left out here would still get
            // updated in UpdateData but would never be passed to AddItem.
            AddItem(referenceFrameText);
            AddItem(headingAccelerationText);
            AddItem(pitchAccelerationText);
            AddItem(rollAccelerationText);
            AddItem(headingAccelerationSigmaText);
            AddItem(pitchAccelerationSigmaText);
            AddItem(rollAccelerationSigmaText);
        }

        public override void UpdateData(AngularAccelerationObservation observation)
        {
            // A null observation returns before the base call, so the base state and all seven
            // rows stay unchanged.
            if (observation == null) { return; }
            base.UpdateData(observation);

            // Each row gets the observation's SystemTime, so the frame, the values and the sigmas
            // share one timestamp.
            referenceFrameText.UpdateData(observation.SystemTime, observation.ReferenceFrame);
            headingAccelerationText.UpdateData(observation.SystemTime, observation.HeadingAcceleration);
            pitchAccelerationText.UpdateData(observation.SystemTime, observation.PitchAcceleration);
            rollAccelerationText.UpdateData(observation.SystemTime, observation.RollAcceleration);
            headingAccelerationSigmaText.UpdateData(observation.SystemTime, observation.HeadingAccelerationSigma);
            pitchAccelerationSigmaText.UpdateData(observation.SystemTime, observation.PitchAccelerationSigma);
            rollAccelerationSigmaText.UpdateData(observation.SystemTime, observation.RollAccelerationSigma);
        }
    }

}
