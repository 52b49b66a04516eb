/*
 * Turns the INS algorithm status bit fields into a multi-line text summary and a three-state error
 * flag for display. Update works through the flags in a fixed order, adding one line for each
 * active mode. Each check can overwrite the error flag, so the order of the checks sets the final
 * result. The sensor sentence is only tested for null here.
 */
using ElleVo.Common.ViewModel;
using System.Text;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class AlgorithmWarningsViewModel : StatusViewModel
    {
        public override string Name => "Algorithm Status:";

        public override void Update(AlgorithmStatusDataSentence algo, SensorStatusDataSentence sensor)
        {
            // If either sentence is missing, the whole summary is replaced by "No Status" and
            // flagged as an error.
            if (null == algo || null == sensor)
            {
                this.StatusMessage = "No Status";
                this.HasAnyError = true;
                return;
            }

            // The value starts as false. It becomes null for the non-navigating, alignment, dead
            // reckoning and emulation states, and true for saturation. The saturation checks run
            // last, so true always wins: alignment plus speed saturation ends as true.
            bool? error = false;

            StringBuilder statusMsg = new StringBuilder();

            var algoLsbStatus = algo.LsbStatus;

            var algoMsbStatus = algo.MsbStatus;

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.FINE_ALIGNMENT))
            {
                statusMsg.AppendLine("Fine Alignment");
            }

            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.FAST_ALIGNEMENT))
            {
                statusMsg.AppendLine("Fast Alignment");
            }

            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.STATIC_CONVERGENCE_ON))
            {
                statusMsg.AppendLine("Static Convergence");
            }

            // The validity bit is only read when the mode-activated bit is set. A valid bit on its
            // own adds no line.
            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.ZUPT_MODE_ACTIVATED))
            {
                if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.ZUPT_MODE_VALID))
                {
                    statusMsg.AppendLine("Zupt Mode Active and Valid");
                }
                else
                {
                    statusMsg.AppendLine("Zupt Mode Active");
                }
            }

            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.AUTOSTATICBENCH_ZUPT_MODE))
            {
                if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.AUTOSTATICBENCH_ZUPT_VALID))
                {
                    statusMsg.AppendLine("AutoStatic Zupt Mode Active and Valid");
                }
                else
                {
                    statusMsg.AppendLine("AutoStatic Zupt Mode Active");
                }
            }

            // Exactly one of "Navigating" or "Not Navigating" is always added, so the message is
            // never empty after the null check.
            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.NAVIGATION))
            {
                statusMsg.AppendLine("Navigating");
            }
            else
            {
                statusMsg.AppendLine("Not Navigating");
                error = null;
            }

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.ALIGNMENT))
            {
                error = null;
                statusMsg.AppendLine("Alignment");
            }

            if (algoLsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.DEAD_RECKONING))
            {
                error = null;
                statusMsg.AppendLine("Dead Reckoning");
            }

            if (algoMsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.EMULATION_MODE))
            {
                error = null;
                statusMsg.AppendLine("Emulation Mode");
            }

            // This masks and tests for a nonzero result, so any shared bit counts. HasFlag, used
            // above, needs every bit of the flag to be set.
            if ((algoLsbStatus & AlgorithmStatusDataSentence.LsbBits.SPEED_SATURATION) != 0)
            {
                error = true;
            }

            if ((algoLsbStatus & AlgorithmStatusDataSentence.LsbBits.ALTITUDE_SATURATION) != 0)
            {
                error = true;
            }

            // The message keeps the trailing newline left by the last AppendLine.
            this.StatusMessage = statusMsg.ToString();
            this.HasAnyError = error;
        }
    }
}
