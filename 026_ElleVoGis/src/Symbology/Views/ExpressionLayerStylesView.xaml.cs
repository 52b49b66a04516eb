/*
 * Code-behind that only loads this control's XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Gis.Symbology.Views
{
    public partial class ExpressionLayerStylesView : UserControl
    {
        public ExpressionLayerStylesView()
        {
            InitializeComponent();
        }
    }
}
