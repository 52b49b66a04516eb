/*
 * WPF code-behind for SADataSentenceView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class SADataSentenceView : UserControl
{
    public SADataSentenceView()
    {
        InitializeComponent();
    }
}
