/*
 * Lists the SQL Server instances returned by SqlHelpers.FindServerInstances so the user can pick
 * one. The list first shows a single placeholder entry while discovery runs in a background task
 * started by the constructor. When discovery finishes the placeholder is replaced by the results,
 * or the list is left empty on failure. OK closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Sql;
using ElleVo.Framework;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ElleVo.DatabaseConnection.ViewModels
{
    public class BrowseForServersViewModel : WindowBase
    {
        private SqlServerInfo selectedServer;
        private ICommand okCommand;
        public BrowseForServersViewModel()
        {
            DisplayName = "Browse for Servers";
            // OkEnabled compares against this exact text, so the placeholder can never be
            // confirmed.
            Servers = new BindableCollection<SqlServerInfo>() {new SqlServerInfo {ServerName = "Retrieving data ..."}} ;
            // The task is not awaited; InitializeAsync catches its own errors.
            Task.Run(() => InitializeAsync());
        }

        public SqlServerInfo SelectedServer 
        {
            get => selectedServer;
            set
            {
                if (value == selectedServer)
                    return;

                selectedServer = value;
                NotifyOfPropertyChange(nameof(SelectedServer));
            }
        }

        public BindableCollection<SqlServerInfo> Servers { get; private set; }

        private async Task<IEnumerable<SqlServerInfo>> DiscoverServers()
        {
            return await Task.Run(() => SqlHelpers.FindServerInstances());
        }

        public async Task InitializeAsync()
        {
            try
            {
                var servers = await DiscoverServers();
                Servers.Clear();

                Servers.AddRange(servers);
            }
            catch (Exception e)
            {
                // Clearing both the list and the selection leaves OK disabled.
                Servers.Clear();
                SelectedServer = null;
                Trace.WriteLine(e.GetBaseException().Message);
            }
        }

        private void Ok()
        {
            TryClose(true);
        }

        private bool OkEnabled()
        {
            return SelectedServer != null && SelectedServer.ServerName != "Retrieving data ...";
        }

        public ICommand OkCommand { get { return okCommand ?? (okCommand = new DelegateCommand(Ok, OkEnabled)); } }
    }
}
