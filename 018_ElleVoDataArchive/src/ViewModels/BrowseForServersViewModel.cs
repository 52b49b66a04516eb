/*
 * Dialog view model listing SQL Server instances returned by SqlHelpers.FindServerInstances. The
 * constructor shows a placeholder entry and starts discovery on the thread pool. Results replace
 * the placeholder, or the list is emptied on failure. OK and Cancel close the dialog with a true
 * or false result, and the caller reads SelectedServer.
 */
namespace ElleVo.DataArchive.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.Common.Sql;
    using ElleVo.Framework;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    public class BrowseForServersViewModel : WindowBase
    {
        public BrowseForServersViewModel()
        {
            this.DisplayName = "Browse for Servers";

            this.Servers = new BindableCollection<SqlServerInfo>();
            // The placeholder is an ordinary SqlServerInfo shown while discovery runs.
            this.Servers.Add(new Common.Sql.SqlServerInfo() { ServerName = "Retrieving data ..." });
            // Fire-and-forget, so the constructor returns immediately; exceptions are caught
            // inside InitializeAsync.
            Task.Run(() => this.InitializeAsync());
        }

        public SqlServerInfo SelectedServer
        {
            get;
            set;
        }

        public BindableCollection<SqlServerInfo> Servers
        {
            get;
            private set;
        }

        private async Task<IEnumerable<SqlServerInfo>> DiscoverServers()
        {
            return await Task.Run(() => SqlHelpers.FindServerInstances());
        }

        public async Task InitializeAsync()
        {
            try
            {
                var servers = await this.DiscoverServers();

                // Clearing first removes the placeholder before the real entries are added.
                this.Servers.Clear();
                this.Servers.AddRange(servers);
            }
            catch (Exception ex)
            {
                // On failure the list is left empty and the selection cleared; the error is only
                // written to the trace output.
                this.Servers.Clear();
                this.SelectedServer = null;
                Trace.WriteLine(ex.GetBaseException().Message);
            }
        }

        public void OK()
        {
            this.TryClose(true);
        }

        public void Cancel()
        {
            this.TryClose(false);
        }
    }
}
