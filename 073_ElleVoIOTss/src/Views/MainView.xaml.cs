/*
 * Code-behind for the main TSS view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
