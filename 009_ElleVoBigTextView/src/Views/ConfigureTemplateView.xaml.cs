/*
 * Code-behind that builds the template configuration view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class ConfigureTemplateView : UserControl
    {
        public ConfigureTemplateView()
        {
            InitializeComponent();
        }
    }
}
