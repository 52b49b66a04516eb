/*
 * Shows a double observation as one text row formatted with the fixed-point pattern held in
 * StringFormat.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;

    internal class DoubleObservationText: ObservationText<DoubleObservation>
    {
        private readonly TextItem<double> doubleText;

        public DoubleObservationText(TextItem parent): base(parent)
        {
            // StringFormat is read from the instance each time the formatter runs, so it must be
            // set first; with "F3", 2.71828 becomes "2.718", using the current culture's decimal
            // separator.
            StringFormat = "F3";
            doubleText = new TextItem<double>(CreateUniqueName("Double"), (o) => o.ToString(StringFormat));
            this.AddItem(doubleText);
        }

        public string StringFormat
        {
            get; private set;
        }

        public override void UpdateData(DoubleObservation observation)
        {
            if (null == observation)
            {
                return;
            }
            
            base.UpdateData(observation);
            doubleText.UpdateData(observation.SystemTime, observation.Value);
        }
    }
}
