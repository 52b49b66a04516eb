/*
 * Code-behind of CableFishConfigView; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.CableFish.Views
{
    public partial class CableFishConfigView : UserControl
    {
        public CableFishConfigView()
        {
            InitializeComponent();
        }
    }
}
