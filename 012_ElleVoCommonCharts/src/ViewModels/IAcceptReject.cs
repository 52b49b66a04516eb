/*
 * Contract for accepting or rejecting the position of one EditableChartObservation.
 */
namespace ElleVo.Common.Charts.ViewModels
{
    public interface IAcceptReject
    {
        void RejectPosition(EditableChartObservation item);
        void AcceptPosition(EditableChartObservation item);
    }
}
