/*
 * Edits a SQL Server connection's settings in a dialog. The enabled flag, server, authentication
 * mode, user name and password are copied from the model into local fields at construction and
 * edited through notifying properties. HasChanges compares them back to the model, and they are
 * written through UpdateConfigAsync on save or restored on revert. A child
 * ModuleManagementViewModel is activated and deactivated with this screen, and its
 * ShowCustomFileControls flag follows whether the server name contains "localdb". The constructor
 * does not fill the server list; InitializeAsync must be awaited for that. TestConnectionCommand
 * builds a connection string from the current fields, checks that the server is online and reports
 * two server permissions in a message box.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Sql;
using ElleVo.Common.ViewModels;
using ElleVo.DatabaseConnection.LocalizedResources;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Framework;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElleVo.DatabaseConnection.ViewModels
{
  public class DatabaseConnectionViewModel : SaveableScreen
  {
    #region Member Fields

    private readonly Models.DatabaseConnection databaseConnection;
    private readonly IDatabaseServerManager databaseServerManager;

    private readonly bool isEditable = false;

    private readonly ObservableCollection<string> availableServers;

    private bool isEnabled;
    private string selectedServer;
    private SqlServerAuthentication authentication;
    private string userName;
    private string password;
    private bool isTesting;

    #endregion

    #region Constructor

    public DatabaseConnectionViewModel(Models.DatabaseConnection databaseConnection,
      IDatabaseServerManager databaseServerManager, bool isEditable, List<DatabaseModule> databaseModules)
      : base(DialogButtons.OkCancel)
    {
      // Both arguments are dereferenced below, so a null for either one throws before the child
      // screen is created.
      if (databaseConnection == null || databaseServerManager == null)
      {
        throw new ArgumentNullException();
      }

      // Module management.
      DatabaseModuleManagementVm = new ModuleManagementViewModel(databaseConnection, databaseModules);
      // The module screen's lifetime follows this dialog, so its ConfigChanged subscription exists
      // only while this screen is active.
      DatabaseModuleManagementVm.ActivateWith(this);
      DatabaseModuleManagementVm.DeactivateWith(this);

      this.databaseConnection = databaseConnection;

      this.databaseServerManager = databaseServerManager;

      this.isEditable = isEditable;
      this.DisplayName = "Configure SQL Server Connection";

      availableServers = new ObservableCollection<string>();
      // The browse entry starts as the only item. InitializeAsync appends discovered servers after
      // it, and AddServer skips duplicates.
      availableServers.Add(Strings.BrowseForMore);

      isEnabled = databaseConnection.IsEnabled;

      selectedServer = databaseConnection.ConnectionProperties.ServerName;

      authentication = databaseConnection.ConnectionProperties.Authentication;
      userName = databaseConnection.ConnectionProperties.UserName;
      password = databaseConnection.ConnectionProperties.Password;

      // Local DB servers show the custom file controls. For example, "(localdb)\v13.0" lowercased
      // contains "localdb", which gives true.
      DatabaseModuleManagementVm.ShowCustomFileControls = selectedServer.ToLowerInvariant().Contains("localdb");
    }

    /// <summary>
    /// Awaits discovery on the caller's context and then adds each name, so the collection is
    /// changed where the await resumes.
    /// </summary>
    public async Task InitializeAsync()
    {
      var servers = await DiscoverServers();
      foreach (var server in servers)
      {
        AddServer(server);
      }
    }

    #endregion

    #region Public Properties

    public bool IsEnabled
    {
      get => isEnabled;
      set
      {
        if (value != isEnabled)
        {
          isEnabled = value;
          NotifyOfPropertyChange(() => IsEnabled);
        }
      }
    }

    public bool IsEditable => isEditable;

    public ObservableCollection<string> AvailableServers => availableServers;
    public string SelectedServer
    {
      get => selectedServer;

      set
      {
        if (value != selectedServer)
        {
          // Choosing the browse entry opens the browse dialog instead of storing the entry text.
          // On cancel, or when nothing is picked, selectedServer keeps its old value, but both
          // notifications below still fire, so the combo box re-reads the previous server.
          if (value == Strings.BrowseForMore)
          {
            var browseForm = new BrowseForServersViewModel();
            var result = DialogHelper.ShowDialog(browseForm, null, new Dictionary<string, object>
            {
              {"ShowInTaskbar", false},
              {"ResizeMode", System.Windows.ResizeMode.CanResizeWithGrip},
              {"Height", 350},
              {"Width", 350}
            });

            if (result == true && browseForm.SelectedServer != null)
            {
              // Builds Server\Instance. For example, ServerName "PC1" and InstanceName
              // "SQLEXPRESS" give "PC1\SQLEXPRESS".
              selectedServer = $"{browseForm.SelectedServer.ServerName}\\{browseForm.SelectedServer.InstanceName}";

              DatabaseModuleManagementVm.ShowCustomFileControls = selectedServer.ToLowerInvariant().Contains("localdb");
            }
          }
          else
          {
            selectedServer = value;

            DatabaseModuleManagementVm.
              ShowCustomFileControls = selectedServer.ToLowerInvariant().Contains("localdb");
          }

          NotifyOfPropertyChange(() => SelectedServer);
          // DisplayServer only reads SelectedServer, so it has no field of its own and must be
          // re-notified here.
          NotifyOfPropertyChange(() => DisplayServer);
        }
      }
    }

    public string DisplayServer
    {
      get => SelectedServer;
      set
      {
        // Only allow non-empty values that are not "Browse For More..." to be set.
        // DisplayServer is used by the combo box's EditValue control which will 
        // set the empty or "Browse For More..." values if users select those items or if 
        // users clear the combo box manually.
        if (value != Strings.BrowseForMore && !String.IsNullOrEmpty(value))
        {
          SelectedServer = value;
        }
      }
    }

    public IEnumerable<Tuple<SqlServerAuthentication, string>> AuthenticationOptions
    {
      get
      {
        // Each pair is an enum value and the label shown for it in the authentication selector.
        yield return Tuple.Create(SqlServerAuthentication.Windows, "Windows Authentication");
        yield return Tuple.Create(SqlServerAuthentication.SqlServer, "SQL Server Authentication");
      }
    }
    public SqlServerAuthentication Authentication
    {
      get => authentication;
      set
      {
        if (value != authentication)
        {
          authentication = value;

          // Set default username if the using windows authentication.
          WindowsIdentity identity = WindowsIdentity.GetCurrent();
          if (identity != null)
          {
            UserName = authentication == SqlServerAuthentication.Windows ? identity.Name : databaseConnection.ConnectionProperties.UserName;
          }

          NotifyOfPropertyChange(() => Authentication);
          // IsSqlAuthentication is derived from authentication, so it is raised alongside it.
          NotifyOfPropertyChange(() => IsSqlAuthentication);
        }
      }
    }

    public bool IsSqlAuthentication => authentication == SqlServerAuthentication.SqlServer;

    public string UserName
    {
      get => userName;
      set
      {
        if (value != userName)
        {
          userName = value;
          NotifyOfPropertyChange(() => UserName);
        }
      }
    }

    public string Password
    {
      get => password;
      set
      {
        if (value != password)
        {
          password = value;
          NotifyOfPropertyChange(() => Password);
        }
      }
    }

    public bool IsTesting
    {
      get => isTesting;
      set
      {
        if (value != isTesting)
        {
          isTesting = value;
          NotifyOfPropertyChange(() => IsTesting);
        }
      }
    }
    #endregion
    #region Private Methods

    /// <summary>
    /// A linear Contains check keeps names unique, because registry and network discovery can
    /// report the same instance.
    /// </summary>
    private void AddServer(string value)
    {
      if (!availableServers.Contains(value))
      {
        availableServers.Add(value);
      }
    }

    private async Task<IEnumerable<string>> DiscoverServers()
    {
      // Asynchronously discover all visible database server instances.
      var discoverServersTask = Task.Run(() => SqlHelpers.FindServerInstances());

      // Enumerate the visible database server instances local database servers while we are waiting.
      List<string> localDbItems = new List<string>();
      const string localDbKeyName = @"SOFTWARE\Microsoft\Microsoft SQL Server Local DB\Installed Versions";
      // Each subkey under this key names an installed LocalDB version. For example, subkey "13.0"
      // becomes "(localdb)\v13.0". If the key is absent, no LocalDB entries are added.
      RegistryKey localDbKey = Registry.LocalMachine.OpenSubKey(localDbKeyName);
      if (localDbKey != null)
      {
        foreach (string subKey in localDbKey.GetSubKeyNames())
        {
          localDbItems.Add($@"(localdb)\v{subKey}");
        }
      }

      // Create a list of database server instance names.
      foreach (SqlServerInfo serverInfo in await discoverServersTask)
      {
        // Network instances are appended after the LocalDB entries, so the one returned list holds
        // both kinds.
        localDbItems.Add($"{serverInfo.ServerName}\\{serverInfo.InstanceName}");
      }

      return localDbItems;
    }

    private void DataArchiveTestingConnectionChanged(object sender, bool e)
    {
      NotifyOfPropertyChange("TestingConnection");
    }
    #endregion
    #region Commands
    /// <summary>
    /// Each read of this property creates a new command object.
    /// </summary>
    public ICommand TestConnectionCommand => new AsyncDelegateCommand(TestConnection, CanTestConnection);

    private async Task TestConnection()
    {
      try
      {
        // IsTesting is set before the first await and cleared in finally, so it returns to false
        // whether the test succeeds, fails or throws.
        IsTesting = true;

        // Get connection string.
        string connString = SqlHelpers.GetConnectionString(selectedServer, string.Empty, 
          Authentication == SqlServerAuthentication.Windows, userName, password);

        bool isOnline = await databaseServerManager.IsServerOnlineAsync(connString);

        // Write troubleshooting info
        MessageBoxImage image = MessageBoxImage.Information;
        StringBuilder sb = new StringBuilder();
        if (isOnline)
        {
          sb.AppendLine("Connection successful.");
        }
        else
        {
          sb.AppendLine("Connection failed.");
          // The icon stays Information only when the server is online and both permissions are
          // found. Any failure switches it to Warning.
          image = MessageBoxImage.Warning;
        }

        if (isOnline)
        {
          // Permissions are queried only for an online server. ToArray materializes them once for
          // the two checks below.
          string[] userPermissions = databaseServerManager.GetUserPermissions(connString).ToArray();

          // The permission name must match exactly and is case-sensitive.
          if (userPermissions.Any(i => i == "CREATE ANY DATABASE"))
          {
            sb.AppendLine("User has permission to create databases.");
          }
          else
          {
            sb.AppendLine("User does NOT have permission to create databases.");
            sb.AppendLine("Ensure that user has server role 'dbcreator'.");
            image = MessageBoxImage.Warning;
          }

          if (userPermissions.Any(i => i == "ADMINISTER BULK OPERATIONS"))
          {
            sb.AppendLine("User has permission to administer bulk operations.");
          }
          else
          {
            sb.AppendLine("User does NOT have permission to administer bulk operations.");
            sb.AppendLine("Ensure that user has server role 'bulkadmin'.");
            image = MessageBoxImage.Warning;
          }
        }

        // Notify that connection is finished testing
        NotifyOfPropertyChange("TestingConnection");

        // Display connection test results.
        MessageBox.Show(sb.ToString(), "SQL Server Connection", MessageBoxButton.OK, image);

        // Also write message to log
        Trace.WriteLine($"{selectedServer}: {sb}");
      }
      catch
      {
        // ignored
      }
      finally
      {
        IsTesting = false;
      }
    }

    /// <summary>
    /// The test is enabled only when a non-blank server is selected.
    /// </summary>
    private bool CanTestConnection() => !SelectedServer.IsNullOrWhiteSpace();
    #endregion
    #region PersistentScreen
    public override bool HasChanges()
    {
      // Compares each local field with the model, then defers to the module screen, so either side
      // alone makes the dialog dirty.
      if (databaseConnection.IsEnabled != isEnabled ||
        databaseConnection.ConnectionProperties.ServerName != selectedServer ||
        databaseConnection.ConnectionProperties.Authentication != authentication ||
        databaseConnection.ConnectionProperties.UserName != userName ||
        databaseConnection.ConnectionProperties.Password != password)
      {
        return true;
      }

      if (DatabaseModuleManagementVm.HasChanges())
      {
        return true;
      }
      
      return false;
    }

    /// <summary>
    /// Returns at the first incomplete await, before the config is written. Callers that need
    /// completion should await SaveChangesAsync.
    /// </summary>
    public async override void SaveChanges()
    {
      await SaveChangesAsync();
    }

    public async Task SaveChangesAsync()
    {
      if (HasChanges())
      {
        // Module changes are saved synchronously before the connection config is awaited.
        // UpdateConfigAsync runs even when only the modules changed, and then it passes unchanged
        // values.
        if (DatabaseModuleManagementVm.HasChanges())
        {
          DatabaseModuleManagementVm.SaveChanges();
        }

        await databaseConnection.UpdateConfigAsync(isEnabled, selectedServer,
          authentication, userName, password);
      }
    }

    public override void RevertChanges()
    {
      if (HasChanges())
      {
        // Values are restored through the setters so the view is notified. Authentication is
        // restored before UserName because its setter overwrites UserName.
        IsEnabled = databaseConnection.IsEnabled;
        // The SelectedServer setter also recomputes ShowCustomFileControls for the restored
        // server.
        SelectedServer = databaseConnection.ConnectionProperties.ServerName;
        Authentication = databaseConnection.ConnectionProperties.Authentication;
        UserName = databaseConnection.ConnectionProperties.UserName;
        Password = databaseConnection.ConnectionProperties.Password;
      }

      if (DatabaseModuleManagementVm.HasChanges())
      {
        DatabaseModuleManagementVm.RevertChanges();
      }
    }
    #endregion

    /// <summary>
    /// Set once in the constructor and shared with the view for the module list and the folder
    /// settings.
    /// </summary>
    public ModuleManagementViewModel DatabaseModuleManagementVm { get; set; }
  }
}
