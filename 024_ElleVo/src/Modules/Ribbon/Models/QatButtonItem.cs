/*
 * A plain holder for a Qat button's image source string, command and tooltip. It raises no change
 * notifications.
 */
using Caliburn.Micro;
using System.Windows.Input;

namespace ElleVo.Modules.Ribbon.Models
{
    public class QatButtonItem
    {
        public string SmallImageSource { get; set; }
        public ICommand Command { get; set; }
        public string ToolTip { get; set; }
    }
}
