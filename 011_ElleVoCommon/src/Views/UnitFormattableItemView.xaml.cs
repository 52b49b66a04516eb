/*
 * Code-behind whose constructor only loads the control's XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Views
{
    public partial class UnitFormattableItemView : UserControl
    {
        public UnitFormattableItemView()
        {
            InitializeComponent();
        }
    }
}
