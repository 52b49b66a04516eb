using System.Windows;
using System.Windows.Controls;
using ElleVo.Framework;

namespace ElleVo.AppCore.Modules.Shell.Controls
{
    /// <summary>
    /// Chooses the AvalonDock pane style. ITool items get ToolStyle, and any other item gets
    /// DocumentStyle, or the base selector result when none is set.
    /// </summary>
    public class PanesStyleSelector : StyleSelector
    {
        public Style ToolStyle { get; set; }

        public Style DocumentStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ITool)
            {
                return this.ToolStyle;
            }

            return this.DocumentStyle ?? base.SelectStyle(item, container);
        }
    }
}
