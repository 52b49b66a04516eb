/*
 * Code-behind whose constructor only loads the ConfigurationReportView XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Configuration.Reports.Views
{
    public partial class ConfigurationReportView : UserControl
    {
        public ConfigurationReportView()
        {
            InitializeComponent();
        }
    }
}
