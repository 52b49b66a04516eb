/*
 * Dialog for choosing databases on the SQL server. Search fetches the database names through a
 * connection to master and can keep only the names that begin with the project name. The user
 * moves names into SelectedDatabases, and Ok closes the dialog with a true result. The commands
 * are created on first read and then reused.
 */
using Caliburn.Micro;
using ElleVo.DatabaseConnection.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Sql;
using ElleVo.Common;

namespace ElleVo.DataArchive.ViewModels
{
    class DatabaseSelectionViewModel : Screen
    {
        public DatabaseSelectionViewModel(IConnectionProvider connectionProvider)
        {
            this.DisplayName = "Database Selection";
            this.connectionProvider = connectionProvider;
            AvailableDatabases = new BindableCollection<string>();
            SelectedDatabases = new BindableCollection<string>();
        }

        public bool FilterByProjectName { get; set; }
        public BindableCollection<string> AvailableDatabases { get; }
        public BindableCollection<string> SelectedDatabases { get; }

        #region Commands

        private IConnectionProvider connectionProvider;
        private AsyncDelegateCommand searchCommand;
        private RelayCommand okCommand;

        public ICommand SearchCommand => searchCommand ?? (
                                             searchCommand = new AsyncDelegateCommand(() => Search(),
                                                 () => CanSearch()));

        /// <summary>
        /// The list is cleared before the await, so it stays empty while the query runs. The filter
        /// is a case-sensitive prefix match: with project "Alpha", "AlphaLog" stays and "alphaLog"
        /// is dropped.
        /// </summary>
        private async Task Search()
        {
            var m = new SqlServerManager();
            AvailableDatabases.Clear();
            var available = await m.GetDatabaseNamesAsync(connectionProvider.GetConnectionStringNoLocation("master"));
            if (!FilterByProjectName)
            {
                AvailableDatabases.AddRange(available);
            }
            else
            {
                AvailableDatabases.AddRange(available.Where(s => s.StartsWith(Config.ProjectName)));
            }
        }

        public bool CanSearch()
        {
            return true;
        }

        public ICommand OkCommand
        {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand(
                           param =>
                           {
                               Ok();
                           },
                           param => CanOk()));
            }
        }

        private void Ok()
        {
            // Closes the screen with a true dialog result, which the caller can read as
            // confirmation.
            this.TryClose(true);
        }

        public bool CanOk()
        {
            return true;
        }

        #endregion
    }
}
