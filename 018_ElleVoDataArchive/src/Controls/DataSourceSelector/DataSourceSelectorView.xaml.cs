using System.Windows.Controls;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
    /// <summary>
    /// Shows the selector view model through the selector control, which takes it as its data context.
    /// </summary>
    public partial class DataSourceSelectorView : UserControl
    {
        public DataSourceSelectorView()
        {
            InitializeComponent();
        }
    }
}
