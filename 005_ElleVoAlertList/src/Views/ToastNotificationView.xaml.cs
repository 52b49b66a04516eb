using System.Windows.Controls;

namespace ElleVo.AlertList.Views
{
    /// <summary>
    /// Toast window content: the alert's type, text and sender, and a close button.
    /// </summary>
    public partial class ToastNotificationView : UserControl
    {
        public ToastNotificationView()
        {
            InitializeComponent();
        }
    }
}
