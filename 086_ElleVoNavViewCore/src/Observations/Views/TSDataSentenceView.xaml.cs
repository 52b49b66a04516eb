/*
 * WPF code-behind for TSDataSentenceView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class TSDataSentenceView : UserControl
{
    public TSDataSentenceView()
    {
        InitializeComponent();
    }
}
