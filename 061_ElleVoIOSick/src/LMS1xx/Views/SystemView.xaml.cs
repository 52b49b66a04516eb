using System.Windows.Controls;

namespace ElleVo.IO.Sick.LMS1xx.Views
{
    /// <summary>
    /// Plain view of SystemViewModel.
    /// </summary>
    public partial class SystemView : UserControl
    {
        public SystemView()
        {
            InitializeComponent();
        }
    }
}
