/*
 * Code-behind of the CableFish ConfigureView; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.CableFish.Views
{
    public partial class ConfigureView : UserControl
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
