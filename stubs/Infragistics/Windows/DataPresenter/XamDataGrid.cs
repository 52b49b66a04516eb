// Stand-in for Infragistics WPF (DataPresenter): the data grid.
namespace Infragistics.Windows.DataPresenter;

public class XamDataGrid : DataPresenterBase
{
}
