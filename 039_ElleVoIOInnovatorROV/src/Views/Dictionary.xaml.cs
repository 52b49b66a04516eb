/*
 * Resource dictionary returned by the device's Resources; InitializeComponent loads its markup.
 */
namespace ElleVo.IO.InnovatorROV.Views;

public partial class Dictionary : System.Windows.ResourceDictionary
{
  public Dictionary() 
  {
    InitializeComponent();
  }
}
