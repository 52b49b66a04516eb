/*
 * Loads the markup of the ZDA output config view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class ZdaOutputConfigView : UserControl
    {
        public ZdaOutputConfigView()
        {
            InitializeComponent();
        }
    }
}
