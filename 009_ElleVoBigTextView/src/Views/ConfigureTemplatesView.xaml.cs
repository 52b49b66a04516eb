/*
 * Code-behind that builds the templates configuration view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class ConfigureTemplatesView : UserControl
    {
        public ConfigureTemplatesView()
        {
            InitializeComponent();
        }
    }
}
