using System;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.FilterCalc
{
    internal partial class FilterCalc<TObs, TValue>
    {
        /// <summary>
        /// Filters the provider's current value and publishes the result on the Filtered child
        /// source. A reading that is not a number, or that the gate rejects, is not passed to the
        /// filter, so a spike leaves the filter's history untouched; the state then shows the input
        /// as invalid.
        /// </summary>
        private void OnNewObservation(object sender, EventArgs e)
        {
            try
            {
                var inputValue = DataProvider.GetObsValue();
                var obsValue = numberExtractor(inputValue);

                if (!double.IsNaN(obsValue) && GateConfig.Accepts(inputValue))
                {
                    var filteredVal = filter.Filter(obsValue);
                    var filteredObsValue = numberToProperty(filteredVal);
                    bool valid = !double.IsNaN(filteredVal);

                    outputDataSource.Publish(obsCreator(TimeController.SystemNow, filteredObsValue));

                    NotifyCalculationStateChanged(new CalcState(
                        TimeController.SystemNow,
                        true, inputValue.ToString(),
                        valid, (string)valueConverter.Convert(filteredObsValue, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)));
                }
                else
                {
                    NotifyCalculationStateChanged(new CalcState(
                        TimeController.SystemNow,
                        false, inputValue.ToString(),
                        false, "--"));
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error in filter calc" + ex.Message);
            }
        }
    }
}
