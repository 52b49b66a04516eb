using ElleVo.Common.Helpers;
using ElleVo.GnssSentenceParser.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels {
    public abstract class NmeaDataSentenceViewModel : DataSentenceViewModel {
        /// <summary>
        /// NMEA sentences are ASCII, so raw bytes are shown as text.
        /// </summary>
        protected NmeaDataSentenceViewModel(NmeaSentence dataSentence) : base(dataSentence, new AsciiDataToStringConverterStrategy()) {
        }
    }
}
