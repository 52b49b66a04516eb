/*
 * Loads the markup of the INS control view; nothing else happens here.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ControlIxBlueInsView : UserControl
    {
        public ControlIxBlueInsView()
        {
            InitializeComponent();
        }
    }
}
