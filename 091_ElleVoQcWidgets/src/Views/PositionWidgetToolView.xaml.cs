/*
 * Code-behind whose constructor only loads this user control's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views;

public partial class PositionWidgetToolView : UserControl
{
    public PositionWidgetToolView()
    {
        InitializeComponent();
    }
}
