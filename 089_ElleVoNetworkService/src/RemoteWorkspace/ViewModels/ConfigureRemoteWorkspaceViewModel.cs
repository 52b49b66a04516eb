/*
 * Dialog view model for browsing and editing a workspace on another station. Activation builds a
 * RemoteWorkspaceService from the controller's repository cache and lists the active stations
 * other than this one. Choosing a station reloads its workspaces in the background, and choosing a
 * workspace closes any that is open. ViewWorkspace fetches the remote layout, shows it in the
 * shell and remembers the previously active workspace so it can be restored on close.
 * SaveWorkspace sends the edited layout back, and CanChangeSelection is false while a workspace
 * list loads.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using ElleVo.AppCore.Modules.Shell.ViewModels;
using ElleVo.AppCore.Modules.Shell.Views;
using ElleVo.Common;
using ElleVo.Framework.Services;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.RemoteWorkspace.Models;

namespace ElleVo.NetworkService.RemoteWorkspace.ViewModels
{
    [Export]
    class ConfigureRemoteWorkspaceViewModel : Screen
    {
        private readonly IWebServiceController webServiceController;
        private readonly IShell shell;
        /// <summary>
        /// This is created on activation, so the commands below depend on OnActivate having found a
        /// repository cache.
        /// </summary>
        private RemoteWorkspaceService remoteWorkspaceService;
        private bool canChangeSelection;
        private StationInfo selectedStation;
        private WorkspaceInfo selectedWorkspace;
        private WorkspaceViewModel workspaceViewModel;
        /// <summary>
        /// The shell item that was active before the remote workspace opened; it is shown again
        /// when the remote one closes.
        /// </summary>
        private IWorkspace previousWorkspace;


        [ImportingConstructor]
        public ConfigureRemoteWorkspaceViewModel(IWebServiceController webServiceController, IShell shell)
        {
            this.webServiceController = webServiceController;
            this.shell = shell;
            DisplayName = "Remote Workspace Configuration";
            ActiveStations = new BindableCollection<StationInfo>();
            Workspaces = new BindableCollection<WorkspaceInfo>();
            CanChangeSelection = true;
        }

        public bool CanChangeSelection
        {
            get => canChangeSelection; 
            set
            {
                if (canChangeSelection == value)
                    return;
                canChangeSelection = value;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<StationInfo> ActiveStations { get; }

        public StationInfo SelectedStation
        {
            get => selectedStation; 
            set
            {
                if (selectedStation == value)
                    return;
                selectedStation = value;
                NotifyOfPropertyChange();

                // The old station's workspaces are cleared at once, before the background reload
                // appends the new ones.
                Workspaces.Clear();
                Task.Run(() => UpdateWorkspacesAsync(selectedStation));
            }
        }

        public BindableCollection<WorkspaceInfo> Workspaces { get; }

        public WorkspaceInfo SelectedWorkspace
        {
            get => selectedWorkspace; 
            set
            {
                if (selectedWorkspace == value)
                    return;
                selectedWorkspace = value;
                NotifyOfPropertyChange();

                // A workspace opened for the old selection is closed, and CanViewWorkspace is
                // raised again because it depends on this property.
                CloseWorkspace();
                NotifyOfPropertyChange(() => CanViewWorkspace);
            }
        }

        protected override async void OnActivate()
        {
            try
            {
                // Without a repository cache the method returns before base.OnActivate runs,
                // leaving the service null and the lists unchanged.
                if (webServiceController.RepositoryCache == null)
                    return;
                remoteWorkspaceService = new RemoteWorkspaceService(webServiceController.RepositoryCache);

                ActiveStations.Clear();
                // Clearing the selection also closes any workspace still open from an earlier
                // activation, through the setter.
                SelectedWorkspace = null;

                // Stations are added one at a time, so a failure partway through is swallowed by
                // the empty catch and keeps the stations already added.
                foreach (var station in await webServiceController.RepositoryCache.GetActiveStationInfosAsync())
                {
                    // The local station is left out by comparing its name with the configured
                    // station name.
                    if (station.Name == Common.Config.StationName)
                        continue;
                    ActiveStations.Add(station);
                }
            }
            catch
            {
                // ignored
            }
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
        }

        /// <summary>
        /// A null station, as when the selection is cleared, loads nothing. Selection stays
        /// disabled while loading, and the finally block re-enables it even after a failure.
        /// </summary>
        private async void UpdateWorkspacesAsync(StationInfo station)
        {
            if (station == null)
                return;
            try
            {
                CanChangeSelection = false;
                Workspaces.AddRange(await remoteWorkspaceService.GetWorkspaces(station));
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
            finally
            {
                CanChangeSelection = true;
            }
        }

        WorkspaceViewModel WorkspaceViewModel
        {
            get => workspaceViewModel;
            set
            {
                if (WorkspaceViewModel == value)
                    return;
                workspaceViewModel = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CanSaveWorkspace);
                NotifyOfPropertyChange(() => CanCloseWorkspace);
            }
        }

        public async void ViewWorkspace()
        {
            try
            {
                // CanViewWorkspace gates this command on both selections being set; they are read
                // when the command is called.
                var data = await remoteWorkspaceService.GetWorkspaceConfig(SelectedStation, SelectedWorkspace);
                var vm = new RemoteWorkspaceViewModel{Parent = shell};
                vm.LoadFromArchive(data.Content);

                // The size is applied once a view attaches, because the inner workspace view
                // exists only then; any other view type is skipped.
                vm.ViewAttached += (sender, args) =>
                {
                    var wsView = (args?.View as RemoteWorkspaceView)?.WorkspaceView;
                    if (wsView == null)
                        return;
                    wsView.Height = data.Height;
                    wsView.Width = data.Width;
                };

                // Only a real close, not a plain deactivation, clears the reference and brings
                // back the earlier workspace.
                vm.Deactivated += (sender, args) =>
                {
                    if (!args.WasClosed)
                        return;

                    WorkspaceViewModel = null;
                    if (previousWorkspace != null)
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            shell.ShowWorkspace(previousWorkspace);
                        });
                };
                
                // This is captured before the new workspace is shown, while ActiveItem still
                // refers to the previous one.
                previousWorkspace = shell.ActiveItem;

                Application.Current.Dispatcher.Invoke(() =>
                {               
                    shell.ShowWorkspace(vm);
                });


                // Assigned after showing, which raises CanSaveWorkspace and CanCloseWorkspace so
                // both become true.
                WorkspaceViewModel = vm;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        public bool CanViewWorkspace => SelectedStation != null && SelectedWorkspace != null;

        public async void SaveWorkspace()
        {
            try
            {
                // The layout currently shown in the shell is serialized; a failure is traced and
                // reported in a message box on the UI thread.
                var data = WorkspaceViewModel.SaveToArchive();
                await remoteWorkspaceService.SetWorkspaceConfig(SelectedStation, SelectedWorkspace, data);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Saving the remote workspace failed: " + e.Message, DisplayName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        public bool CanSaveWorkspace => WorkspaceViewModel != null;

        public void CloseWorkspace()
        {
            try
            {
                WorkspaceViewModel?.TryClose();
                // The reference is cleared here, whether or not closing also cleared it.
                WorkspaceViewModel = null;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }


        public bool CanCloseWorkspace => WorkspaceViewModel != null;

        public void Ok()
        {
            // Any open remote workspace is closed before the dialog itself closes.
            CloseWorkspace();
            TryClose();
        }
    }
}
