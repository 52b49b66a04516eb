/*
 * Loads the markup of the configure view; it holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class ConfigureLodestarView : UserControl
    {
        public ConfigureLodestarView()
        {
            InitializeComponent();
        }
    }
}
