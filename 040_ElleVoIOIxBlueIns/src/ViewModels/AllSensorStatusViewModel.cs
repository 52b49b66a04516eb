/*
 * Builds an error summary from the rejected-aid bits of the algorithm status and the hardware
 * error bits of the sensor status, for a status panel. Rejected aiding sources set the error flag
 * to null. Sensor hardware faults and algorithm saturation or interpolation faults set it to true,
 * and because those checks come after every rejection check, true wins. When nothing is flagged,
 * the text becomes "None".
 */
using System.Text;
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class AllSensorStatusViewModel : StatusViewModel
    {
        public override string Name => "Sensor Errors:";

        public override void Update(AlgorithmStatusDataSentence algo, SensorStatusDataSentence sensor)
        {
            // With no status available, the panel shows "No Status" and reports an error.
            if (null == algo || null == sensor)
            {
                this.StatusMessage = "No Status";
                this.HasAnyError = true;
                return;
            }

            // The flag stays false only if none of the checks below match. Every check that adds a
            // line also changes the flag.
            bool? error = false;

            StringBuilder statusMsg = new StringBuilder();

            var algoLsbStatus = algo.LsbStatus;

            var algoMsbStatus = algo.MsbStatus;

            // Each rejected aiding source adds its own line and sets the flag to null. A later
            // hardware fault can still raise it to true.
            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.LOG_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("DVL Rejected");
            }

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.GPS_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("GPS Rejected");
            }

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.USBL_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("USBL Rejected");
            }

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.LBL_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("Lbl Rejected");
            }

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.DEPTH_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("Depth Rejected");
            }

            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.WATERTRACK_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("Water Track Rejected");
            }

            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.GPS2_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("GPS2 Rejected");
            }

            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.MANUALGPS_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("Manual GPS Rejected");
            }

            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.EMLOG_REJECTED))
            {
                error = null;
                statusMsg.AppendLine("EM Log Rejected");
            }

            // Only the sensor's MSB word is read here.
            var sensorMsbStatus = sensor.MsbStatus;

            // The three axis bits are reported together as one "FOG" line; any single axis is
            // enough.
            if (sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.FOG_X_ERR) ||
                sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.FOG_Y_ERR) ||
                sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.FOG_Z_ERR))
            {
                error = true;
                statusMsg.AppendLine("FOG");
            }

            if (sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.ACC_X_ERR) ||
                sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.ACC_Y_ERR) ||
                sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.ACC_Z_ERR))
            {
                error = true;
                statusMsg.AppendLine("Accelerometer");
            }

            if (sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.SOURCE_ERR))
            {
                error = true;
                statusMsg.AppendLine("Source");
            }

            if (sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.TEMP_ERR))
            {
                error = true;
                statusMsg.AppendLine("Temperature Threshold");
            }

            if (sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.DSP_OVERLOAD))
            {
                error = true;
                statusMsg.AppendLine("DSP Overload");
            }

            // The three per-axis initialisation bits are likewise reported together, as one "Init
            // ADC" line.
            if (sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.ERR_INIT_CAN_ACC_X) ||
                sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.ERR_INIT_CAN_ACC_Y) ||
                sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.ERR_INIT_CAN_ACC_Z))
            {
                error = true;
                statusMsg.AppendLine("Init ADC");
            }

            if (sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.FAILURE_MODE))
            {
                error = true;
                statusMsg.AppendLine("Failure Mode");
            }

            if (sensorMsbStatus.HasFlag(SensorStatusDataSentence.MsbBits.DEGRADED_MODE))
            {
                error = true;
                statusMsg.AppendLine("Degraded Mode");
            }

            // These algorithm bits are tested with HasFlag here, while AlgorithmWarningsViewModel
            // masks the same saturation bits directly.
            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.ALTITUDE_SATURATION))
            {
                error = true;
                statusMsg.AppendLine("Altitude Saturation");
            }

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.SPEED_SATURATION))
            {
                error = true;
                statusMsg.AppendLine("Speed Saturation");
            }

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.INTERPOLATION_MISSED))
            {
                error = true;
                statusMsg.AppendLine("Interpolation Missed");
            }

            // Every line-adding branch also changes the flag, so false means the builder is empty
            // and the text is exactly "None". It uses Append rather than AppendLine, so there is
            // no trailing newline in that case.
            switch (error)
            {
                case false:
                    this.StatusMessage = statusMsg.Append("None").ToString();
                    break;
                default:
                    this.StatusMessage = statusMsg.ToString();
                    break;
            }

            // The flag is stored after the message, so listeners of HasAnyError see the new text
            // already set.
            this.HasAnyError = error;
        }
    }
}
