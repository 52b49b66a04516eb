/*
 * Chooses the data template for explorer content. UserControl instances get
 * UserControlDataTemplate, and everything else, null included, gets DefaultDataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
namespace ElleVo.Modules.Explorer.Views
{
    public class ExplorerContentDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultDataTemplate { get; set; }

        public DataTemplate UserControlDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is UserControl)
            {
                return UserControlDataTemplate;
            }

            return DefaultDataTemplate;
        }
    }
}
