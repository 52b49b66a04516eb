using System.Windows.Controls;

namespace ElleVo.IO.Sick.LMS1xx.Views
{
    /// <summary>
    /// Plain view of OutputDataFormatViewModel.
    /// </summary>
    public partial class OutputDataFormatView : UserControl
    {
        public OutputDataFormatView()
        {
            InitializeComponent();
        }
    }
}
