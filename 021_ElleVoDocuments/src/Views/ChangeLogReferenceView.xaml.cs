/*
 * Code-behind of a WPF user control whose layout comes from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Documents.Views
{
    public partial class ChangeLogReferenceView : UserControl
    {
        public ChangeLogReferenceView()
        {
            InitializeComponent();
        }
    }
}
