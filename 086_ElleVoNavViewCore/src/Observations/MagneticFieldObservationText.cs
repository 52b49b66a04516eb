/*
 * Feeds each magnetic field observation into four text items added under a parent item: one for
 * each component and one for the total. The items are created and attached once in the
 * constructor, and UpdateData then pushes new values into them.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Units;

    /// <summary>
    /// Shows the X, Y and Z components of the magnetic field and its total, in the general
    /// format of the view model, all stamped with the observation's SystemTime.
    /// </summary>
    internal class MagneticFieldObservationText : ObservationText<MagneticFieldObservation>
    {
        private readonly TextItem<MagneticField> xText;
        private readonly TextItem<MagneticField> yText;
        private readonly TextItem<MagneticField> zText;
        private readonly TextItem<MagneticField> totalText;

        public MagneticFieldObservationText(TextItem parent) : base(parent)
        {
            // All four items share the "G" format, so a change of display format must be made on
            // each of these lines.
            xText = new TextItem<MagneticField>(CreateUniqueName("X"), o => o.ToString("G"));
            yText = new TextItem<MagneticField>(CreateUniqueName("Y"), o => o.ToString("G"));
            zText = new TextItem<MagneticField>(CreateUniqueName("Z"), o => o.ToString("G"));
            totalText = new TextItem<MagneticField>(CreateUniqueName("Total"), o => o.ToString("G"));

            AddItem(xText);
            AddItem(yText);
            AddItem(zText);
            AddItem(totalText);
        }

        public override void UpdateData(MagneticFieldObservation observation)
        {
            // A null observation leaves every item and the base class state unchanged.
            if (observation == null)
            {
                return;
            }

            // The base class is updated before the component values.
            base.UpdateData(observation);
            xText.UpdateData(observation.SystemTime, observation.X);
            yText.UpdateData(observation.SystemTime, observation.Y);
            zText.UpdateData(observation.SystemTime, observation.Z);
            // The total is taken from the observation as it is, not recomputed here from X, Y and
            // Z.
            totalText.UpdateData(observation.SystemTime, observation.Total);
        }
    }
}
