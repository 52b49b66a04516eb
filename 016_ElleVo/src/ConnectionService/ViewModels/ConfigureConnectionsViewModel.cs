/*
 * Backs a connection configuration dialog. It keeps a bindable mirror of the connection service's
 * list, tracks one selected connection, and hosts that connection's own configuration screen
 * beside the list. Assigning ConnectionService fills the list and subscribes to the add and remove
 * events, and the event handlers keep the list and the selection in step. Selecting a connection
 * builds, activates and closes its detail screen. Save, revert and change checks are forwarded to
 * that detail screen through whichever saveable interface it implements. The add and remove
 * commands act on the service, so the list changes only when the service's events come back, and
 * closing the screen detaches from the service.
 */
namespace ElleVo.ConnectionService.ViewModels
{
    using LocalizedResources;

    using Interfaces;

    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;

    using Caliburn.Micro;

    using ElleVo.Common;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Commands;
    using ElleVo.Common.Extensions;

    using ElleVo.Framework;

    internal class ConfigureConnectionsViewModel : SaveableScreen
    {
        private IConnectionService connectionService;
        private bool isReadOnly;
        private IConnection selectedConnection;
        /// <summary>
        /// These hold the current detail screen cast to each saveable interface and are refreshed
        /// whenever SelectedConnectionVM changes; either, both or neither may be set.
        /// </summary>
        private ISaveable saveableScreen;
        private ISaveableAsync saveableScreenAsync;
        private Screen selectedConnectionVM;
        private DelegateCommand<IConnectionFactory> addConnectionCommand;
        private RelayCommand removeConnectionCommand;

        /// <summary>
        /// By default the dialog shows OK, Cancel and Apply, and these buttons drive SaveChanges
        /// and RevertChanges below.
        /// </summary>
        public ConfigureConnectionsViewModel(IConnectionService connectionService, DialogButtons dialogButtons = DialogButtons.OK | DialogButtons.Cancel | DialogButtons.Apply)
            : base(dialogButtons)
        {
            // A null service is rejected here, although the property setter accepts null for
            // detaching on close.
            if (connectionService == null)
            {
                throw new ArgumentNullException();
            }

            DisplayName = Strings.Connections;

            // Connections must exist before ConnectionService is assigned, because the setter
            // clears and fills this collection.
            Connections = new BindableCollection<IConnection>();
            ConnectionService = connectionService;
            // Anyone who is not a supervisor gets a read-only view; IsEnabled is the inverse for
            // binding.
            IsReadOnly = !Security.IsSupervisor;
        }

        public IConnectionService ConnectionService
        {
            get
            {
                return connectionService;
            }

            set
            {
                // Assigning the same service again does nothing, so the handlers are never
                // subscribed twice.
                if (connectionService != value)
                {
                    if (connectionService != null)
                    {
                        connectionService.ConnectionAdded -= OnConnectionAdded;
                        connectionService.ConnectionRemoved -= OnConnectionRemoved;
                        Connections.Clear();
                    }

                    connectionService = value;

                    if (connectionService != null)
                    {
                        // The current connections are copied in before the events are hooked, and
                        // new ones then arrive through OnConnectionAdded.
                        Connections.AddRange(connectionService.Connections);

                        connectionService.ConnectionAdded += OnConnectionAdded;
                        connectionService.ConnectionRemoved += OnConnectionRemoved;
                        // Selects the first connection, or null for an empty service, and this
                        // also builds its detail screen.
                        SelectedConnection = Connections.FirstOrDefault();
                    }
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }

            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange(nameof(IsReadOnly));
                    // IsEnabled is derived from isReadOnly, so its change is raised here as well.
                    NotifyOfPropertyChange(nameof(IsEnabled));
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return !isReadOnly;
            }
        }

        public BindableCollection<IConnection> Connections { get; private set; }
        
        public IConnection SelectedConnection
        {
            get
            {
                return selectedConnection;
            }

            set
            {
                // Reassigning the current connection keeps the existing detail screen instead of
                // building a new one.
                if (value != selectedConnection)
                {
                    selectedConnection = value;

                    if (selectedConnection != null)
                    {
                        // The embedded screen gets no buttons of its own, because this dialog's
                        // buttons act on it through SaveChanges and RevertChanges.
                        SelectedConnectionVM = selectedConnection.ConnectionViewModelFactory.CreateConfigurationViewModel(DialogButtons.None);
                    }
                    else
                    {
                        SelectedConnectionVM = null;
                    }

                    NotifyOfPropertyChange(nameof(SelectedConnection));
                }
            }
        }

        public Screen SelectedConnectionVM
        {
            get
            {
                return selectedConnectionVM;
            }
            set
            {
                if (value != selectedConnectionVM)
                {
                    if (selectedConnectionVM != null)
                    {
                        // The previous detail screen is closed before it is replaced, so only one
                        // is ever active.
                        selectedConnectionVM.TryDeactivate(close: true);
                    }

                    selectedConnectionVM = value;

                    // Either cast yields null when the screen does not implement that interface,
                    // which switches off forwarding through it.
                    saveableScreen = value as ISaveable;
                    saveableScreenAsync = value as ISaveableAsync;

                    if (selectedConnectionVM != null)
                    {
                        selectedConnectionVM.TryActivate();
                    }

                    NotifyOfPropertyChange(nameof(SelectedConnectionVM));
                }
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            // Only a closing deactivate detaches; setting null unsubscribes from the service and
            // empties Connections.
            if (close)
            {
                ConnectionService = null;
            }
        }

        /// <summary>
        /// This runs for connections created by AddConnectionCommand as well, so a new connection
        /// is appended and immediately selected.
        /// </summary>
        private void OnConnectionAdded(object sender, ConnectionEventArgs args)
        {
            if (args.Connection != null)
            {
                Connections.Add(args.Connection);
                SelectedConnection = args.Connection;
            }
        }

        private void OnConnectionRemoved(object sender, ConnectionEventArgs args)
        {
            if (args.Connection == null)
            {
                return;
            }

            var connection = args.Connection;

            // The index is kept only when the selected connection is removed. With [A,B,C] and C
            // selected, nextIndex is 2, the count drops to 2, the index is clamped to 1 and B is
            // selected. Removing a sole item gives -1, which clears the selection. Removing an
            // unselected item leaves the selection alone.
            var nextIndex = -1;

            if (connection == selectedConnection)
            {
                nextIndex = Connections.IndexOf(connection);
            }

            Connections.Remove(connection);

            if (nextIndex != -1)
            {
                if (nextIndex >= Connections.Count)
                {
                    nextIndex = (Connections.Count - 1);
                }

                if (nextIndex >= 0)
                {
                    SelectedConnection = Connections[nextIndex];
                }
                else
                {
                    SelectedConnection = null;
                }
            }
        }

        /// <summary>
        /// The sync save runs first, then the async one is awaited, and each runs only if it
        /// reports changes.
        /// </summary>
        public override async void SaveChanges()
        {
            if (saveableScreen != null
                && saveableScreen.HasChanges())
            {
                saveableScreen.SaveChanges();
            }

            if (saveableScreenAsync != null
                && saveableScreenAsync.HasChanges())
            {
                await saveableScreenAsync.SaveChangesAsync();
            }
        }

        /// <summary>
        /// When the screen implements ISaveable, its answer is returned and the async interface is
        /// not consulted.
        /// </summary>
        public override bool HasChanges()
        {
            if (saveableScreen != null)
            {
                return saveableScreen.HasChanges();
            }
            else if (saveableScreenAsync != null)
            {
                return saveableScreenAsync.HasChanges();
            }

            return false;
        }

        /// <summary>
        /// Each interface is reverted only if it reports changes, and both use the synchronous
        /// RevertChanges.
        /// </summary>
        public override async void RevertChanges()
        {
            if (saveableScreen != null
                && saveableScreen.HasChanges())
            {
                saveableScreen.RevertChanges();
            }

            if (saveableScreenAsync != null
                && saveableScreenAsync.HasChanges())
            {
                saveableScreenAsync.RevertChanges();
            }
        }

        /// <summary>
        /// These factories are the kinds of connection that can be added, read straight from the
        /// service, so a service must be set.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IConnectionFactory> NewItemTypes
        {
            get
            {
                return connectionService.ConnectionFactoryCollection.ConnectionFactories;
            }
        }

        public ICommand AddConnectionCommand
        {
            get
            {
                // The command is created on first access and cached.
                if (addConnectionCommand == null)
                {
                    addConnectionCommand = new DelegateCommand<IConnectionFactory>((param) => this.AddConnection(param),
                                              (param) => this.CanAddConnection(param));
                }

                return addConnectionCommand;
            }
        }

        private void AddConnection(IConnectionFactory factory)
        {
            try
            {
                string previousName = String.Empty;
                // The name is seeded from the last listed connection whose type matches the
                // factory's LocalType. Without such a connection, or when its Name is null, an
                // empty name is passed.
                var previousConnection = Connections.LastOrDefault(i => i.GetType() == factory.LocalType);
                if (previousConnection != null
                    && previousConnection.Name != null)
                {
                    previousName = previousConnection.Name.IncrementAlphanumeric();
                }

                var connection = factory.CreateLocalConnection(Guid.NewGuid(), previousName);


                if (connection != null)
                {
                    // Only the service is updated here, and the list and selection follow through
                    // OnConnectionAdded.
                    connectionService.Add(connection);
                }
            }
            catch (Exception ex)
            {
                // Any failure in naming, creating or adding is traced and not rethrown.
                Trace.WriteLine($"Failed to create new connection: {ex.Message}");
            }
        }

        private bool CanAddConnection(IConnectionFactory factory)
        {
            // The factory is ignored, and adding requires administrator rights, which is stricter
            // than the supervisor check behind IsReadOnly.
            return Security.IsAdministrator;
        }

        public ICommand RemoveConnectionCommand
        {
            get
            {
                if (removeConnectionCommand == null)
                {
                    // Removal is enabled only when a connection is selected and the user is an
                    // administrator.
                    removeConnectionCommand = new RelayCommand((param) => this.RemoveConnection(),
                                              (param) => SelectedConnection != null && Security.IsAdministrator);
                }

                return removeConnectionCommand;
            }
        }

        private void RemoveConnection()
        {
            var result = MessageBox.Show("Are you sure you want to remove?", "Remove Connection", MessageBoxButton.YesNo);

            // Any answer other than Yes cancels the removal.
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            RemoveConnection(SelectedConnection);
        }

        private void RemoveConnection(IConnection connection)
        {
            if (connection != null)
            {
                // The list and selection are updated by OnConnectionRemoved when the service
                // raises ConnectionRemoved.
                connectionService.Remove(connection);
            }
        }
    }
}
