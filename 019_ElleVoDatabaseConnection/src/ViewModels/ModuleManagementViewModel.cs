/*
 * Manages the shared folder settings of a database connection (files-in-project-folder flag,
 * custom-location flag and folder) together with one DatabaseModuleViewModel per module. Each
 * child is activated with this screen and given it as Parent. The constructor builds the children
 * and copies the connection's settings through RevertChanges. HasChanges, SaveChanges and
 * RevertChanges handle the connection fields first and then only the children that report changes.
 * SaveChanges also creates a missing custom folder and raises the connection's ConfigChanged
 * event, which this screen handles while active. SyncFolders copies the selected module's location
 * settings to every other module.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModels;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Framework;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Extensions;

namespace ElleVo.DatabaseConnection.ViewModels
{
  public class ModuleManagementViewModel : SaveableScreen
  {
    #region Fields
    private readonly Models.DatabaseConnection databaseConnection;

    private DatabaseModuleViewModel selectedDatabaseModule;
    private bool showCustomFileControls;
    private bool useCustomLocation;
    private string customFileLocation;
    private bool filesInProjectFolder;

    private RelayCommand syncFoldersCommand;
    private RelayCommand selectFolderCommand;
    #endregion
    #region Constructor
    public ModuleManagementViewModel(Models.DatabaseConnection databaseConnection,
      IEnumerable<DatabaseModule> databaseModules, DialogButtons buttons = DialogButtons.None) : base(buttons)
    {
      this.databaseConnection = databaseConnection;

      // Each child reads its own module's values in its constructor.
      DatabaseModules = new List<DatabaseModuleViewModel>(databaseModules.Select(s => new DatabaseModuleViewModel(s)));

      DatabaseModules.ForEach(s =>
      {
        s.ActivateWith(this);
        s.DeactivateWith(this);

        // Parent must be this screen so children without their own provider can read
        // CustomFileLocation from here.
        s.Parent = this;
      });

      // Copies the connection's folder settings into the fields through the setters.
      RevertChanges();
    }
    #endregion
    #region Overrides
    protected override void OnActivate()
    {
      base.OnActivate();
      databaseConnection.ConfigChanged += OnConnectionChanged;
    }

    protected override void OnDeactivate(bool close)
    {
      base.OnDeactivate(close);
      databaseConnection.ConfigChanged -= OnConnectionChanged;
    }

    private void OnConnectionChanged(object sender, EventArgs e)
    {
      // Only re-raises the notification. The flag's value is set by the connection screen.
      NotifyOfPropertyChange(() => ShowCustomFileControls);
    }
    #endregion
    #region Input/Output
    public List<DatabaseModuleViewModel> DatabaseModules { get; }
    public DatabaseModuleViewModel SelectedDatabaseModule
    {
      get => selectedDatabaseModule;
      set
      {
        selectedDatabaseModule = value;
        NotifyOfPropertyChange(() => SelectedDatabaseModule);
      }
    }

    public bool ShowCustomFileControls
    {
      get => showCustomFileControls;
      set
      {
        showCustomFileControls = value;
        NotifyOfPropertyChange(() => ShowCustomFileControls);
      }
    }

    public bool UseCustomLocation
    {
      get => useCustomLocation;
      set
      {
        useCustomLocation = value;
        NotifyOfPropertyChange(() => UseCustomLocation);
        NotifyOfPropertyChange(() => CanEditLocation);
      }
    }
    /// <summary>
    /// Editable only when a custom location is chosen and not tied to the project folder. For
    /// example, UseCustomLocation true with FilesInProjectFolder true gives false.
    /// </summary>
    public bool CanEditLocation => UseCustomLocation && !FilesInProjectFolder;
    
    public string CustomFileLocation
    {
      get => customFileLocation;
      set
      {
        customFileLocation = value;

        // Deal with DatabaseModuleViewModel passthrough properties.
        DatabaseModules.Where(s => s.CanUseParentCustomProvider).ForEach(
          s => s.NotifyOfPropertyChange(() => CustomFileLocation));

        NotifyOfPropertyChange(() => CustomFileLocation);
      }
    }

    // Whether to use the configured DB path version of the CustomFileLocation.
    public bool FilesInProjectFolder
    {
      get => filesInProjectFolder;
      set
      {
        if (filesInProjectFolder != value)
        {
          filesInProjectFolder = value;
        }

        // Setting true always replaces CustomFileLocation with the shared project folder's
        // "Database" subfolder, even when the flag was already true. Setting false keeps the
        // current path.
        if (filesInProjectFolder)
        {
          // Reverts to the database location in the shared project folder.
          CustomFileLocation = Path.Combine(Config.SharedDataProjectFolder, "Database");
        }

        NotifyOfPropertyChange(() => FilesInProjectFolder);
        NotifyOfPropertyChange(() => CanEditLocation);
      }
    }
    #endregion
    #region Commands
    public ICommand SyncFoldersCommand
    {
      get
      {
        if (syncFoldersCommand == null)
        {
          syncFoldersCommand = new RelayCommand(param => SyncFolders(), param => CanSyncFolders());
        }
        return syncFoldersCommand;
      }
    }

    public ICommand SelectFolderCommand
    {
      get
      {
        if (selectFolderCommand == null)
        {
          selectFolderCommand = new RelayCommand(param => SelectFolder(), param => CanSelectFolder());
        }
        return selectFolderCommand;
      }
    }
    #endregion
    #region Command Actions
    private void SyncFolders()
    {
      DatabaseModules.ForEach(s =>
      {
        // Don't sync with oneself.
        if (s == SelectedDatabaseModule)
        {
          // Leaves only this lambda call, so the loop continues with the next module.
          return;
        }

        // Sync both properties.
        s.UseCustomLocation = SelectedDatabaseModule.UseCustomLocation;
        s.CustomFileLocation = SelectedDatabaseModule.CustomFileLocation;
      });
    }

    public bool CanSyncFolders() => selectedDatabaseModule != null;

    private void SelectFolder()
    {
      CommonOpenFileDialog dialog = new CommonOpenFileDialog
      {
        Title = "Select Database File Directory",
        IsFolderPicker = true,
        AddToMostRecentlyUsedList = true,
        InitialDirectory = CustomFileLocation,
        EnsurePathExists = true,
        EnsureReadOnly = false,
        EnsureValidNames = true,
        ShowPlacesList = true
      };

      // Don't use selected folder location on cancel.
      if (dialog.ShowDialog() == CommonFileDialogResult.Ok &&
          !String.IsNullOrEmpty(dialog.FileName) && IsValidDirectory(dialog.FileName))
      {
        CustomFileLocation = dialog.FileName;
      }
    }

    private bool IsValidDirectory(string fileName)
    {
      try
      {
        DirectoryInfo directoryInfo = new DirectoryInfo(fileName);
        return true;
      }
      catch
      {
        return false;
      }
    }

    public bool CanSelectFolder() => true;
    #endregion


    #region PersistentScreen
    public override bool HasChanges()
    {
      // Check if any modules have changes.
      if (FilesInProjectFolder != databaseConnection.FilesInProjectFolder ||
          UseCustomLocation != databaseConnection.UseCustomFileLocation ||
          CustomFileLocation != databaseConnection.CustomFileLocation)
      {
        return true;
      }

      return DatabaseModules.Any(s => s.HasChanges());
    }

    public override void SaveChanges()
    {
      if (FilesInProjectFolder != databaseConnection.FilesInProjectFolder)
      {
        databaseConnection.FilesInProjectFolder = FilesInProjectFolder;
      }

      if (UseCustomLocation != databaseConnection.UseCustomFileLocation)
      {
        databaseConnection.UseCustomFileLocation = UseCustomLocation;
      }

      if (CustomFileLocation != databaseConnection.CustomFileLocation)
      {
        databaseConnection.CustomFileLocation = CustomFileLocation;
      }

      // Save only modules that have modifications.
      DatabaseModules.Where(s => s.HasChanges()).ForEach(s => s.SaveChanges());

      // The folder is created only when a custom location is used and it does not exist yet.
      // CreateDirectory also creates any missing parent folders.
      if (UseCustomLocation && !Directory.Exists(CustomFileLocation))
      {
        Directory.CreateDirectory(CustomFileLocation);
      }
      
      // Notify that config has been changed.
      databaseConnection.NotifyConfigChanged();
    }

    public override void RevertChanges()
    {
      if (FilesInProjectFolder != databaseConnection.FilesInProjectFolder)
      {
        // This setter can overwrite CustomFileLocation with the project path. The comparison below
        // then restores the saved path, so the order matters.
        FilesInProjectFolder = databaseConnection.FilesInProjectFolder;
      }

      if (UseCustomLocation != databaseConnection.UseCustomFileLocation)
      {
        UseCustomLocation = databaseConnection.UseCustomFileLocation;
      }

      if (CustomFileLocation != databaseConnection.CustomFileLocation)
      {
        CustomFileLocation = databaseConnection.CustomFileLocation;
      }

      // Revert only modules that have modifications.
      DatabaseModules.Where(s => s.HasChanges()).ForEach(s => s.RevertChanges());
    }
    #endregion
  }
}
