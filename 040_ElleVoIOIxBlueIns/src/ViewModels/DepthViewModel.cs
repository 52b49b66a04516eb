/*
 * Holds the text shown for a depth sensor: its filter, sensor depth, validity time and algorithm
 * status. Each Update overload reads one kind of sentence, does nothing when given null, and
 * writes strings through properties that raise a change notification only when the text differs,
 * so repeated identical sentences cause no UI refresh.
 */
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class DepthViewModel : ViewModelBase
    {
        private string depthFilter;
        private string depthStatus;

        private string sensorDepth;
        private string validityTime;

        public string DepthFilter
        {
            get => depthFilter;
            set
            {
                // Skipping equal values avoids a property-changed event for every incoming
                // sentence that carries the same text.
                if (depthFilter != value)
                {
                    depthFilter = value;
                    RaisePropertyChanged(nameof(DepthFilter));
                }
            }
        }

        public string DepthStatus
        {
            get => depthStatus;
            set
            {
                if (depthStatus != value)
                {
                    depthStatus = value;
                    RaisePropertyChanged(nameof(DepthStatus));
                }
            }
        }

        public string SensorDepth
        {
            get => sensorDepth;
            set
            {
                if (sensorDepth != value)
                {
                    sensorDepth = value;
                    RaisePropertyChanged(nameof(SensorDepth));
                }
            }
        }

        public string ValidityTime
        {
            get => validityTime;
            set
            {
                if (validityTime != value)
                {
                    validityTime = value;
                    RaisePropertyChanged(nameof(ValidityTime));
                }
            }
        }

        /// <summary>
        /// A null sentence leaves the values from the last non-null one on display.
        /// </summary>
        public void Update(DepthSensorFilterSentence depthSentence)
        {
            if (depthSentence == null)
            {
                return;
            }

            DepthFilter = depthSentence.Filter.ToString();
        }

        public void Update(IxSeaDepthDataDataSentence depthDs)
        {
            if (depthDs == null)
            {
                return;
            }

            SensorDepth = depthDs.Depth.ToString();
            // ValidityTime is refreshed together with SensorDepth so both describe the same
            // sentence.
            ValidityTime = depthDs.ValidityTime.ToTimeUserString();
        }

        public void Update(AlgorithmStatusDataSentence algSentence)
        {
            if (algSentence == null)
            {
                return;
            }

            // Flag texts are appended in a fixed order onto an empty string: DEPTH_RECEIVED plus
            // DEPTH_VALID gives "Depth Received Valid", and with none of the four flags set
            // DepthStatus is cleared to empty.
            var depthStatus = string.Empty;

            if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.DEPTH_WAITING))
                depthStatus += "Depth Waiting";

            if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.DEPTH_RECEIVED))
                depthStatus += "Depth Received";

            if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.DEPTH_VALID))
                depthStatus += " Valid";

            if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.DEPTH_REJECTED))
                depthStatus += " Rejected";

            DepthStatus = depthStatus;

        }
    }
}
