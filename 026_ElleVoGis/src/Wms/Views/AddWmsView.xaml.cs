/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Gis.Wms.Views
{
    public partial class AddWmsView : UserControl
    {
        public AddWmsView()
        {
            InitializeComponent();
        }
    }
}
