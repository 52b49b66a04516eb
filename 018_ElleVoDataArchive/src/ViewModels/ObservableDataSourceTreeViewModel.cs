/*
 * Adds no members; it builds the base tree view model from a DataSource.
 */
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.DataArchive.ViewModels
{
    internal class ObservableDataSourceTreeViewModel : DataSourceTreeViewModel
    {
        public ObservableDataSourceTreeViewModel(DataSource item) : base(item)
        {
        }
    }
}
