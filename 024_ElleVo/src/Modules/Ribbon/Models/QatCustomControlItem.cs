/*
 * Holds one WPF element as a Qat entry, without change notification.
 */
using Caliburn.Micro;
using System.Windows;

namespace ElleVo.Modules.Ribbon.Models
{
    public class QatCustomControlItem
    {
        public UIElement CustomControl { get; set; }
    }
}
