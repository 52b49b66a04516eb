/*
 * Wraps one DatabaseModule for editing. The enabled flag, custom-location flag and folder path are
 * copied into fields by RevertChanges in the constructor, compared in HasChanges and written back
 * one by one in SaveChanges. While active, it listens to the module's load events to refresh the
 * load-status properties. When the module has no custom provider of its own, CustomFileLocation
 * reads the parent ModuleManagementViewModel's folder instead, and that value is neither compared
 * nor saved. IDataErrorInfo validation of the folder path sets a flag that IsValid reports.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Sql;
using ElleVo.Common.ViewModels;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Framework;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;

namespace ElleVo.DatabaseConnection.ViewModels
{
  public class DatabaseModuleViewModel : SaveableScreen, IDataErrorInfo
  {
    #region Member Fields
    private readonly DatabaseModule databaseModule;

    private bool isEnabled;
    private bool useCustomLocation;
    private string customFileLocation;
    private RelayCommand selectFolderCommand;
    #endregion
    #region Constructor
    public DatabaseModuleViewModel(DatabaseModule databaseModule) : base(DialogButtons.OkCancel)
    {
      this.databaseModule = databaseModule;
      // The fields start at false and null, so each model value that differs from those defaults
      // is copied in.
      RevertChanges();
    }
    #endregion
    #region Overrides
    protected override void OnActivate()
    {
      base.OnActivate();
      // An empty property name makes every binding re-read the wrapped module's current values on
      // activation.
      this.NotifyOfPropertyChange(string.Empty);

      databaseModule.Loaded += LoadedStateChanged;
      databaseModule.Unloaded += LoadedStateChanged;
      databaseModule.LoadingErrorOccurred += LoadedStateChanged;
    }
    protected override void OnDeactivate(bool close)
    {
      base.OnDeactivate(close);

      // Mirrors the subscriptions in OnActivate, so an inactive screen no longer receives the
      // module's events.
      databaseModule.Loaded -= LoadedStateChanged;
      databaseModule.Unloaded -= LoadedStateChanged;
      databaseModule.LoadingErrorOccurred -= LoadedStateChanged;
    }

    private void LoadedStateChanged(object sender, EventArgs e)
    {
      NotifyOfPropertyChange(() => IsLoaded);
      NotifyOfPropertyChange(() => LoadedToolTip);
      NotifyOfPropertyChange(() => HasLoadingError);
    }
    #endregion
    #region Bindable Properties
    public string Name => databaseModule.Name;
    public string Description => databaseModule.Description;
    public LoadModes SupportedModes => databaseModule.SupportedModes;
    public bool IsLoaded => databaseModule.IsLoaded;
    public bool IsEnabled
    {
      get => isEnabled;
      set
      {
        isEnabled = value;
        NotifyOfPropertyChange(() => IsEnabled);
      }
    }

    /// <summary>
    /// True only for a module without its own provider whose Parent is the management screen. That
    /// screen notifies exactly these modules when its folder changes.
    /// </summary>
    public bool CanUseParentCustomProvider => !CanUseCustomProvider &&
      this.Parent is ModuleManagementViewModel;
    public bool CanUseCustomProvider => databaseModule.CanUseCustomProvider;

    public bool UseCustomLocation
    {
      get => useCustomLocation;
      set
      {
        useCustomLocation = value;
        NotifyOfPropertyChange(() => UseCustomLocation);
      }
    }
    public string CustomFileLocation
    {
      get
      {
        if (CanUseCustomProvider)
        {
          return customFileLocation;
        }

        // The setter still stores into customFileLocation in this case, but the getter ignores
        // that field and returns the parent's folder or an empty string.
        return this.Parent is ModuleManagementViewModel vm ? vm.CustomFileLocation : string.Empty;
      }
      set
      {
        customFileLocation = value;
        NotifyOfPropertyChange(() => CustomFileLocation);
      }
    }

    /// <summary>
    /// A disabled module shows a fixed message. Otherwise the module's loading error is shown,
    /// which may be null.
    /// </summary>
    public string LoadedToolTip => !IsEnabled ? $"Module {Name} is not enabled" : databaseModule.LoadingError;
    public bool HasLoadingError => databaseModule.LoadingError != null;

    public ICommand SelectFolderCommand
    {
      get
      {
        if (selectFolderCommand == null)
        {
          // Created on first read and reused afterwards.
          selectFolderCommand = new RelayCommand(param => SelectFolder(), param => CanSelectFolder());
        }
        return selectFolderCommand;
      }
    }
    #endregion
    #region Command Actions
    private void SelectFolder()
    {
      // Open Browse For Folder window.
      CommonOpenFileDialog dialog = new CommonOpenFileDialog
      {
        Title = "Select Database File Directory",
        IsFolderPicker = true,
        AddToMostRecentlyUsedList = true,
        InitialDirectory = Config.LocalDataProjectFolder,
        EnsurePathExists = true,
        EnsureReadOnly = false,
        EnsureValidNames = true,
        ShowPlacesList = true
      };

      // Don't use selected folder location on cancel.
      if (dialog.ShowDialog() == CommonFileDialogResult.Ok &&
          !string.IsNullOrEmpty(dialog.FileName) && IsValidDirectory(dialog.FileName))
      {
        // Goes through the setter so the view, and validation through the indexer, see the new
        // path.
        CustomFileLocation = dialog.FileName;
      }
    }

    /// <summary>
    /// Returns false only when the DirectoryInfo constructor throws, for example on a null or empty
    /// path. The folder does not need to exist.
    /// </summary>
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
    #region IDataErrorInfo
    public string Error => null;

    private PropertyFields propertyError;
    private bool error;
    public bool IsError() => error;

    /// <summary>
    /// Only CustomFileLocation is validated. Each call sets or clears its bit, and error is
    /// recomputed from all bits.
    /// </summary>
    public string this[string property]
    {
      get
      {
        string result = null;

        if (property == nameof(CustomFileLocation))
        {
          // A bad path is an error only when a custom location is used. For example,
          // UseCustomLocation false with an empty path gives no error.
          if (UseCustomLocation && !IsValidDirectory(CustomFileLocation))
          {
            result = "Please specify a valid folder location";
            propertyError |= PropertyFields.CustomFileLocation;
          }
          else
          {
            propertyError &= ~PropertyFields.CustomFileLocation;
          }
        }

        error = propertyError > 0;
        return result;
      }
    }

    // Masks for the various non-error properties.
    [Flags]
    private enum PropertyFields
    {
      /// <summary>
      /// One bit per validated property, combined in propertyError.
      /// </summary>
      CustomFileLocation = 1
    }
    #endregion
    #region PersistentScreen
    /// <summary>
    /// Reflects only validations the bindings have already requested through the indexer. Before
    /// any request, error is false.
    /// </summary>
    public override bool IsValid() => !IsError();

    public override bool HasChanges()
    {
      if (IsEnabled != databaseModule.IsEnabled)
      {
        return true;
      }

      if (UseCustomLocation != databaseModule.UseCustomFileLocation)
      {
        return true;
      }

      // The path is compared only when the module has its own provider, because otherwise the
      // getter returns the parent's folder.
      if (CanUseCustomProvider && CustomFileLocation != databaseModule.CustomFileLocation)
      {
        return true;
      }

      return false;
    }

    public override void SaveChanges()
    {
      if (IsEnabled != databaseModule.IsEnabled)
      {
        databaseModule.IsEnabled = IsEnabled;
      }

      if (UseCustomLocation != databaseModule.UseCustomFileLocation)
      {
        databaseModule.UseCustomFileLocation = UseCustomLocation;
      }

      if (CanUseCustomProvider && CustomFileLocation != databaseModule.CustomFileLocation)
      {
        databaseModule.CustomFileLocation = CustomFileLocation;
      }
    }

    /// <summary>
    /// Runs from the constructor and from the parent screen. It uses the setters so bound views
    /// refresh.
    /// </summary>
    public override void RevertChanges()
    {
      if (IsEnabled != databaseModule.IsEnabled)
      {
        IsEnabled = databaseModule.IsEnabled;
      }

      if (UseCustomLocation != databaseModule.UseCustomFileLocation)
      {
        UseCustomLocation = databaseModule.UseCustomFileLocation;
      }

      if (CanUseCustomProvider && CustomFileLocation != databaseModule.CustomFileLocation)
      {
        CustomFileLocation = databaseModule.CustomFileLocation;
      }
    }
    #endregion
  }
}
