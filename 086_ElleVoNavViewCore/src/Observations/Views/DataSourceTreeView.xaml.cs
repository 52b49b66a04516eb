/*
 * Code-behind for the data source tree; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class DataSourceTreeView : UserControl
{
    public DataSourceTreeView()
    {
        InitializeComponent();
    }
}
