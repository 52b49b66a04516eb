using System.Windows.Controls;

namespace ElleVo.Framework.Views
{
    /// <summary>
    /// The OK, Cancel and Apply buttons of a dialog, bound to a DialogButtonsViewModel.
    /// </summary>
    public partial class DialogButtonsView : UserControl
    {
        public DialogButtonsView()
        {
            InitializeComponent();
        }
    }
}
