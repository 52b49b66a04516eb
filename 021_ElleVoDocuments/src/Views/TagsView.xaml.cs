/*
 * Code-behind of a WPF user control; the constructor loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Documents.Views
{
    public partial class TagsView : UserControl
    {
        public TagsView()
        {
            InitializeComponent();
        }
    }
}
