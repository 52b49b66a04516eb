using System.Windows;
using System.Windows.Controls;
using ElleVo.Framework;

namespace ElleVo.AppCore.Modules.Shell.Controls
{
    /// <summary>
    /// Chooses the pane data template. ITool items get ToolTemplate, and any other item gets
    /// DocumentTemplate, or the base DataTemplateSelector result (null) when none is set.
    /// </summary>
    public class PanesTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ToolTemplate { get; set; }

        public DataTemplate DocumentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ITool)
            {
                return this.ToolTemplate;
            }

            return this.DocumentTemplate ?? base.SelectTemplate(item, container);
        }
    }
}
