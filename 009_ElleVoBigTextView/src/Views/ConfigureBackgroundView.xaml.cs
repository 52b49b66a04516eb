/*
 * Code-behind that builds the background configuration view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class ConfigureBackgroundView : UserControl
    {
        public ConfigureBackgroundView()
        {
            InitializeComponent();
        }
    }
}
