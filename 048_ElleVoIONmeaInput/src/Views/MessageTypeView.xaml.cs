/*
 * WPF user control code-behind; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class MessageTypeView : UserControl
    {
        public MessageTypeView()
        {
            InitializeComponent();
        }
    }
}
