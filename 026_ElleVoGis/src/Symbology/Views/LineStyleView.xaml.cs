/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Gis.Symbology.Views
{
    public partial class LineStyleView : UserControl
    {
        public LineStyleView()
        {
            InitializeComponent();
        }
    }
}
