/*
 * Code-behind for a WPF user control whose constructor only builds the content declared in the
 * paired XAML, with no extra behaviour here.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace ElleVo.NavViewCore.DataToObs.Views
{
    /// <summary>
    /// Interaction logic for DataToObsServiceView.xaml
    /// </summary>
    public partial class DataToObsServiceView : UserControl
    {
        public DataToObsServiceView()
        {
            InitializeComponent();
        }
    }
}
