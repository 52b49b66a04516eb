/*
 * Code-behind that builds the save-layout view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class SaveLayoutView : UserControl
    {
        public SaveLayoutView()
        {
            InitializeComponent();
        }
    }
}
