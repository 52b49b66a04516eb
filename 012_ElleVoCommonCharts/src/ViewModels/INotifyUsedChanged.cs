/*
 * An event carrying a bool used status, and a method that takes a new status.
 */
using ElleVo.Common.Events;
using System;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface INotifyUsedChanged
    {
        event EventHandler<EventArgs<bool>> UsedStatusChanged;
        void NotifyUsedChanged(bool newStatus);
    }
}
