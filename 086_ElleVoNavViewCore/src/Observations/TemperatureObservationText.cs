/*
 * Shows a temperature observation as two rows, the temperature and its sigma labelled as accuracy.
 * Both are formatted by ToTemperatureDisplayString and updated together from one observation.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    internal class TemperatureObservationText: ObservationText<TemperatureObservation>
    {
        readonly TextItem<Temperature> temperatureText;
        readonly TextItem<Temperature> sigmaTemperatureText;

        public TemperatureObservationText(TextItem parent) : base(parent)
        {
            temperatureText = new TextItem<Temperature>(CreateUniqueName("Temperature", "Temperature"), (o) => o.ToTemperatureDisplayString());
            sigmaTemperatureText = new TextItem<Temperature>(CreateUniqueName("StdTemperature","Temperature Accuracy"), (o) => o.ToTemperatureDisplayString());

            // The value row is added before the accuracy row; both are private to this class and
            // are changed only through UpdateData.
            AddItem(temperatureText);
            AddItem(sigmaTemperatureText);
        }

        public override void UpdateData(TemperatureObservation observation)
        {
            if (null == observation)
            {
                return;
            }
            
            // With a non-null observation the base update comes first, and both rows are stamped
            // with the same SystemTime.
            base.UpdateData(observation);
            temperatureText.UpdateData(observation.SystemTime, observation.Temperature);
            sigmaTemperatureText.UpdateData(observation.SystemTime, observation.SigmaTemperature);
        }
    }
}
