/*
 * WPF user control code-behind that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.Json.Views
{
  public partial class JsonPublisherStatusView : UserControl
  {
    public JsonPublisherStatusView()
    {
      InitializeComponent();
    }
  }
}
