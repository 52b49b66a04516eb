using System.Windows.Controls;

namespace ElleVo.IO.Sick.LMS1xx.Views
{
    /// <summary>
    /// Plain view of ScanConfigViewModel.
    /// </summary>
    public partial class ScanConfigView : UserControl
    {
        public ScanConfigView()
        {
            InitializeComponent();
        }
    }
}
