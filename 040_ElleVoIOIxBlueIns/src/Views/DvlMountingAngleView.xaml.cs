/*
 * Initialises the DVL mounting angle control from its markup and adds no code.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class DvlMountingAngleView : UserControl
    {
        public DvlMountingAngleView()
        {
            InitializeComponent();
        }
    }
}
