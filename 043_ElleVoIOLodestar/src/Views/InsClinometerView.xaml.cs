/*
 * Loads the clinometer view markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class InsClinometerView : UserControl
    {
        public InsClinometerView()
        {
            InitializeComponent();
        }
    }
}
