/*
 * Lays out a USBL fix as five text items under a parent: the code as text, and the X, Y and Z
 * values and the accuracy as distances. Each non-null observation first updates the base, then all
 * five items, each stamped with the same SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Units;

    /// <summary>
    /// Shows a USBL fix: the transponder code, the X, Y and Z offsets and the accuracy, all
    /// stamped with the observation's SystemTime.
    /// </summary>
    internal class UsblObservationText : ObservationText<UsblObservation>
    {
        private readonly TextItem<string> codeText;
        private readonly TextItem<Length> xText;
        private readonly TextItem<Length> yText;
        private readonly TextItem<Length> zText;
        private readonly TextItem<Length> accuracyText;

        public UsblObservationText(TextItem parent) : base(parent)
        {
            // A null code is shown as an empty string, so the formatter never hands back null.
            codeText = new TextItem<string>(CreateUniqueName("Code"), o => o ?? string.Empty);
            xText = new TextItem<Length>(CreateUniqueName("X"), o => o.ToDistanceString());
            yText = new TextItem<Length>(CreateUniqueName("Y"), o => o.ToDistanceString());
            zText = new TextItem<Length>(CreateUniqueName("Z"), o => o.ToDistanceString());
            accuracyText = new TextItem<Length>(CreateUniqueName("Accuracy"), o => o.ToDistanceString());

            AddItem(codeText);
            AddItem(xText);
            AddItem(yText);
            AddItem(zText);
            AddItem(accuracyText);
        }

        public override void UpdateData(UsblObservation observation)
        {
            // A null observation is dropped, so every item keeps showing the previous fix.
            if (observation == null)
            {
                return;
            }

            base.UpdateData(observation);
            // All five items share the observation's SystemTime, so code, position and accuracy
            // always read as one fix.
            codeText.UpdateData(observation.SystemTime, observation.Code);
            xText.UpdateData(observation.SystemTime, observation.XValue);
            yText.UpdateData(observation.SystemTime, observation.YValue);
            zText.UpdateData(observation.SystemTime, observation.ZValue);
            accuracyText.UpdateData(observation.SystemTime, observation.Accuracy);
        }
    }
}
