/*
 * Code-behind that only builds SeriesView from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class SeriesView : UserControl
    {
        public SeriesView()
        {
            InitializeComponent();
        }
    }
}
