/*
 * Shows a linear acceleration observation as seven text rows: the reference frame, X, Y and Z
 * accelerations, and a sigma for each axis. The constructor creates every row once and registers
 * it with AddItem. UpdateData then copies the matching observation properties into the rows. All
 * rows receive the observation's SystemTime, so one call refreshes the frame, values and sigmas
 * together.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    /// <summary>
    /// Declared without an access modifier, the class is internal to its assembly.
    /// </summary>
    class LinearAccelerationObservationText : ObservationText<LinearAccelerationObservation>
    {
        readonly TextItem<ReferenceFrame> referenceFrameText;
        readonly TextItem<LinearAcceleration> xAccelerationText;
        readonly TextItem<LinearAcceleration> yAccelerationText;
        readonly TextItem<LinearAcceleration> zAccelerationText;
        readonly TextItem<LinearAcceleration> xAccelerationSigmaText;
        readonly TextItem<LinearAcceleration> yAccelerationSigmaText;
        readonly TextItem<LinearAcceleration> zAccelerationSigmaText;

        public LinearAccelerationObservationText(TextItem parent)
            : base(parent)
        {
            // The reference frame uses its own ToString, while every acceleration row uses
            // ToDisplayString. Each CreateUniqueName call passes a compact name and a spaced form
            // of that name.
            referenceFrameText = new TextItem<ReferenceFrame>(CreateUniqueName("ReferenceFrame", "Reference Frame"),
                           o => o.ToString());

            xAccelerationText = new TextItem<LinearAcceleration>(CreateUniqueName("XAcceleration", "X Acceleration"),
                           o => o.ToDisplayString());

            yAccelerationText = new TextItem<LinearAcceleration>(CreateUniqueName("YAcceleration", "Y Acceleration"),
                           o => o.ToDisplayString());

            zAccelerationText = new TextItem<LinearAcceleration>(CreateUniqueName("ZAcceleration", "Z Acceleration"),
                         o => o.ToDisplayString());

            // The sigma rows use the value formatter, so each uncertainty is formatted like the
            // acceleration it belongs to.
            xAccelerationSigmaText = new TextItem<LinearAcceleration>(CreateUniqueName("XAccelerationSigma", "σ X Acceleration"),
                           o => o.ToDisplayString());

            yAccelerationSigmaText = new TextItem<LinearAcceleration>(CreateUniqueName("YAccelerationSigma", "σ Y Acceleration"),
                           o => o.ToDisplayString());

            zAccelerationSigmaText = new TextItem<LinearAcceleration>(CreateUniqueName("ZAccelerationSigma", "σ Z Acceleration"),
                           o => o.ToDisplayString());

            // The frame is added first, then the three values, then the three sigmas. A new row
            // needs both an AddItem call here and an update in UpdateData.
            AddItem(referenceFrameText);
            AddItem(xAccelerationText);
            AddItem(yAccelerationText);
            AddItem(zAccelerationText);
            AddItem(xAccelerationSigmaText);
            AddItem(yAccelerationSigmaText);
            AddItem(zAccelerationSigmaText);
        }

        public override void UpdateData(LinearAccelerationObservation observation)
        {
            // A null observation returns before the base call, leaving the base state and every
            // row unchanged.
            if (observation == null) { return; }
            base.UpdateData(observation);

            // Each row is updated with the same SystemTime, keeping the seven rows on one
            // timestamp.
            referenceFrameText.UpdateData(observation.SystemTime, observation.ReferenceFrame);
            xAccelerationText.UpdateData(observation.SystemTime, observation.XAcceleration);
            yAccelerationText.UpdateData(observation.SystemTime, observation.YAcceleration);
            zAccelerationText.UpdateData(observation.SystemTime, observation.ZAcceleration);
            xAccelerationSigmaText.UpdateData(observation.SystemTime, observation.XAccelerationSigma);
            yAccelerationSigmaText.UpdateData(observation.SystemTime, observation.YAccelerationSigma);
            zAccelerationSigmaText.UpdateData(observation.SystemTime, observation.ZAccelerationSigma);
        }
    }

}
