using System.Windows.Controls;

namespace ElleVo.IO.Sick.LMS1xx.Views
{
    /// <summary>
    /// Plain view of FilterViewModel.
    /// </summary>
    public partial class FilterView : UserControl
    {
        public FilterView()
        {
            InitializeComponent();
        }
    }
}
