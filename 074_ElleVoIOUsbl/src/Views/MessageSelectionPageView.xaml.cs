/*
 * Code-behind for the message selection wizard page; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class MessageSelectionPageView : UserControl
    {
        public MessageSelectionPageView()
        {
            InitializeComponent();
        }
    }
}
