/*
 * Loads the view markup shown for an unknown port type, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class UnknownPortView : UserControl
    {
        public UnknownPortView()
        {
            InitializeComponent();
        }
    }
}
