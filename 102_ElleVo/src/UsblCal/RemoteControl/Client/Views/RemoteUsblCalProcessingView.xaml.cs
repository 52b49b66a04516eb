/*
 * Code-behind for a WPF control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.UsblCal.RemoteControl.Client.Views
{
    public partial class RemoteUsblCalProcessingView : UserControl
    {
        public RemoteUsblCalProcessingView()
        {
            InitializeComponent();
        }
    }
}
