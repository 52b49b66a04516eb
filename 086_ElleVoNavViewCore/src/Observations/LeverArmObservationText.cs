/*
 * Presents a lever arm observation as six text rows: the X, Y and Z lengths and a sigma for each.
 * The constructor builds and registers the rows. UpdateData copies the observation's components
 * into them under one SystemTime. The sigmas are optional and show a placeholder when absent,
 * while X, Y and Z are always formatted directly.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    public class LeverArmObservationText : ObservationText<LeverArmObservation>
    {
        readonly TextItem<Length> xText;
        readonly TextItem<Length> yText;
        readonly TextItem<Length> zText;
        /// <summary>
        /// The sigma rows are typed Length? because the observation may carry no uncertainty for an
        /// axis.
        /// </summary>
        readonly TextItem<Length?> xSigmaText;
        readonly TextItem<Length?> ySigmaText;
        readonly TextItem<Length?> zSigmaText;

        public LeverArmObservationText(TextItem parent)
            : base(parent)
        {
            xText = new TextItem<Length>(CreateUniqueName("X"),
                           o => o.ToDistanceString());
            yText = new TextItem<Length>(CreateUniqueName("Y"),
                           o => o.ToDistanceString());
            zText = new TextItem<Length>(CreateUniqueName("Z"),
                           o => o.ToDistanceString());
            // The null check in the formatter maps a missing sigma to "--". For example, XSigma
            // null makes o?.ToDistanceString() yield null, and ?? turns that into "--". A present
            // sigma is formatted like X.
            xSigmaText = new TextItem<Length?>(CreateUniqueName("XSigma", "σ X"),
                           o => o?.ToDistanceString()??"--");
            ySigmaText = new TextItem<Length?>(CreateUniqueName("YSigma", "σ Y"),
                           o => o?.ToDistanceString() ?? "--");
            zSigmaText = new TextItem<Length?>(CreateUniqueName("ZSigma", "σ Z"),
                           o => o?.ToDistanceString()??"--");

            AddItem(xText);
            AddItem(yText);
            AddItem(zText);
            AddItem(xSigmaText);
            AddItem(ySigmaText);
            AddItem(zSigmaText);
        }

        public override void UpdateData(LeverArmObservation observation)
        {
            // A null observation exits before the base call, so all six rows keep their previous
            // text. This is separate from a null sigma, which is still written and shows "--".
            if (observation == null) { return; }
            base.UpdateData(observation);

            xText.UpdateData(observation.SystemTime, observation.X);
            yText.UpdateData(observation.SystemTime, observation.Y);
            zText.UpdateData(observation.SystemTime, observation.Z);
            xSigmaText.UpdateData(observation.SystemTime, observation.XSigma);
            ySigmaText.UpdateData(observation.SystemTime, observation.YSigma);
            zSigmaText.UpdateData(observation.SystemTime, observation.ZSigma);
        }
    }

}
