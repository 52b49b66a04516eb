/*
 * Code-behind that builds the big text configuration view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class ConfigureBigTextView : UserControl
    {
        public ConfigureBigTextView()
        {
            InitializeComponent();
        }
    }
}
