/*
 * Groups four angle readouts (pitch, roll and their two sigmas) as children of one text item, each
 * formatted with ToDisplayAngleString. The constructor names each child under this item's Id.
 * UpdateData then pushes one set of angles, all stamped with the same system time. Pitch and roll
 * are always written, while each sigma is written only when it is supplied and valid.
 */
using System;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.BigTextView.Models
{
    public class AttitudeText : TextItem
    {
        private readonly TextItem<Angle> pitchText;
        private readonly TextItem<Angle> rollText;
        private readonly TextItem<Angle> sigmaPitchText;
        private readonly TextItem<Angle> sigmaRollText;

        public AttitudeText(IUniqueName item)
            : base(item)
        {
            pitchText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "Pitch"),
                o => o.ToDisplayAngleString());

            rollText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "Roll"),
                o => o.ToDisplayAngleString());

            sigmaPitchText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "σ Pitch"),
                o => o.ToDisplayAngleString());

            sigmaRollText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "σ Roll"),
                o => o.ToDisplayAngleString());

            // Children are added as pitch, σ pitch, roll, σ roll, which differs from the order the
            // fields are declared in.
            AddItem(pitchText);
            AddItem(sigmaPitchText);
            AddItem(rollText);
            AddItem(sigmaRollText);
        }

        public void UpdateData(TimeSpan systemTime, Angle pitch, Angle roll, Angle? sigmaPitch = null, Angle? sigmaRoll = null)
        {
            // Pitch and roll are passed on with no validity check, unlike the two sigmas below.
            pitchText.UpdateData(systemTime, pitch);
            rollText.UpdateData(systemTime, roll);

            // A null sigma, or one whose IsValid is false, invalidates its child instead of
            // updating it. For example, UpdateData(t, p, r) updates pitch and roll and leaves both
            // sigma children invalidated.
            if (sigmaPitch != null && sigmaPitch.Value.IsValid)
            {
                sigmaPitchText.UpdateData(systemTime, sigmaPitch.Value);
            }
            else
            {
                sigmaPitchText.InvalidateSelfAndChildren();
            }

            if (sigmaRoll != null && sigmaRoll.Value.IsValid)
            {
                sigmaRollText.UpdateData(systemTime, sigmaRoll.Value);
            }
            else
            {
                sigmaRollText.InvalidateSelfAndChildren();
            }
        }
    }
}
