/*
 * WPF user control code-behind whose handler opens the current DataGrid cell for editing.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.Json.Views
{
  public partial class JsonPublisherConfigView : UserControl
  {
    public JsonPublisherConfigView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The sender cast throws unless this handler is attached to a DataGrid.
    /// </summary>
    private void DatagridCurrentCellChanged(object sender, System.EventArgs e)
    {
      ((DataGrid) sender).BeginEdit();
    }
  }
}
