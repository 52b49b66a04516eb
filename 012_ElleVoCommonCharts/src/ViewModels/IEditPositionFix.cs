/*
 * Same accept and reject contract as IAcceptReject, but it takes a plain Point.
 */
using System.Windows;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IEditPositionFix
    {
        void RejectPosition(Point item);
        void AcceptPosition(Point item);
    }
}
