/*
 * Code-behind that builds the add-template view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class AddTemplateView : UserControl
    {
        public AddTemplateView()
        {
            InitializeComponent();
        }
    }
}
