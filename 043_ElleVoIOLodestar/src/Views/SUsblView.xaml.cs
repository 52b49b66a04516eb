/*
 * Loads the SUsbl view markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class SUsblView : UserControl
    {
        public SUsblView()
        {
            InitializeComponent();
        }
    }
}
