using System.Windows.Controls;

namespace ElleVo.IO.IxmebexPSONALL.Views
{
  public partial class ConfigurePsonAllView : UserControl
  {
    public ConfigurePsonAllView()
    {
      InitializeComponent();
    }
  }
}
