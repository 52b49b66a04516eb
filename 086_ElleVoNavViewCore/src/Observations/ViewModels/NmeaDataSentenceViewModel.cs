/*
 * Base view model for NMEA sentences, always handing its base class a new ASCII data-to-string
 * converter strategy.
 */
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations.ViewModels {
    public abstract class NmeaDataSentenceViewModel : DataSentenceViewModel {
        protected NmeaDataSentenceViewModel(NmeaSentence dataSentence) : base(dataSentence, new AsciiDataToStringConverterStrategy()) {
        }
    }
}
