/*
 * WPF user control code-behind whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Units
{
    public partial class EnumUnitView : UserControl
    {
        public EnumUnitView()
        {
            InitializeComponent();
        }
    }
}
