/*
 * A command argument paired with a checked state that raises property change notifications.
 */
using System.ComponentModel;

namespace ElleVo.Common.Commands
{
    public interface ICheckableCommandParameter : INotifyPropertyChanged
    {
        object Parameter { get; set; }
        bool IsChecked { get; set; }
    }
}
