/*
 * Edits one CustomTelegramStrategy: its telegram import settings, through an
 * ImportSettingsViewModel, and its input projected coordinate system. The constructor copies the
 * strategy's name and InputCrs into local state, and the dialog edits those copies and the
 * settings view model. EditTelegram opens a nested settings dialog on the same ImportSettings
 * object and, on OK, refreshes the wrapper and the strategy's data source. HasChanges, SaveChanges
 * and RevertChanges compare and copy between the local CRS, the settings view model and the
 * strategy, and a save ends with UpdateDataSource.
 */
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModels;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.Geodetics;
using Caliburn.Micro;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class ConfigureCustomTelegramStrategyViewModel : SaveableWindow
    {
        private readonly CustomTelegramStrategy customTelegramStrategy;
        private readonly ImportSettings importSettings;
        private ConfigurableDataSourceViewModel selectedConfigurableDataSourceViewModel;
        private ImageSource configImageSource;

        private string name;
        private bool hasHeader;
        private string telegramHeader;
        private IProjectedCrs selectedInputCrs;

        private RelayCommand editTelegramCommand;

        public ConfigureCustomTelegramStrategyViewModel(CustomTelegramStrategy customTelegramStrategy) :
            base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.customTelegramStrategy = customTelegramStrategy;
            // The strategy's own settings object is handed both to the settings view model below
            // and to the edit dialog in EditTelegram.
            this.importSettings = customTelegramStrategy.TelegramImportSettings;
            this.name = customTelegramStrategy.Name;
            
            TelegramImportSettingsViewModel = new ImportSettingsViewModel(this.importSettings, showTag: true,
                showMultiplier: true, showSigma: false);
           
            Trash = new TrashCollection();
            SelectedInputCrs = customTelegramStrategy.InputCrs;
        }

        public TrashCollection Trash { get; private set; }

        public ImportSettingsViewModel TelegramImportSettingsViewModel { get; set; }

        /// <summary>
        /// The list is enumerated lazily, so each read reflects the settings view model's current
        /// FieldDefinitions. EditTelegram raises a change notification for it so that bindings read
        /// it again.
        /// </summary>
        public IEnumerable<FieldDefinitionViewModel> AvailableFields
        {
            get
            {
                foreach (var @field in TelegramImportSettingsViewModel.FieldDefinitions)
                {
                    yield return @field;
                }
            }
        }

        public ConfigurableDataSourceViewModel SelectedConfigurableDataSourceViewModel
        {
            get { return selectedConfigurableDataSourceViewModel; }
            set
            {
                selectedConfigurableDataSourceViewModel = value;
                NotifyOfPropertyChange("SelectedConfigurableDataSourceViewModel");
            }
        }

        public ImageSource ConfigImageSource
        {
            get
            {
                // The image is loaded on first read and cached in the field for later reads.
                return configImageSource ?? (configImageSource = ImageHelpers.GetImage("/ElleVo.ResourceLibrary;component/Images/Img32_32/Preferences.png"));
            }
        }

        public string Name
        {
            get { return name; }
            set 
            { 
                name = value; 
                NotifyOfPropertyChange("Name");
            }
        }

        public bool HasLineHeader
        {
            get { return hasHeader; }
            set
            {
                hasHeader = value;
                NotifyOfPropertyChange("HasLineHeader");
            }
        }

        public string LineHeader
        {
            get { return telegramHeader; }
            set
            {
                telegramHeader = value;
                NotifyOfPropertyChange("LineHeader");
            }
        }

        public CustomTelegramStrategy CustomTelegramStrategy
        {
            get { return customTelegramStrategy; }
        }

        public IEnumerable<DataSource> ChildDataSources
        {
            // The list is read straight from the strategy's data source, so a rebuild by
            // UpdateDataSource shows once ChildDataSources is notified.
            get { return customTelegramStrategy.DataSource.Children; }
        }

        public IEnumerable<IProjectedCrs> AvailableInputCrs
        {
            get
            {
                return Geodesy.Instance.ProjectedSystems;
            }
        }

        public IProjectedCrs SelectedInputCrs
        {
            get { return selectedInputCrs; }
            set
            {
                selectedInputCrs = value;
                NotifyOfPropertyChange("SelectedInputCrs");
            }
        }


        #region Commands

        public ICommand EditTelegramCommand
        {
            get
            {
                if (editTelegramCommand == null)
                {
                    // The command is created once, on first read, and CanEditTelegram always
                    // allows it.
                    editTelegramCommand = new RelayCommand((param) => this.EditTelegram(), (param) => this.CanEditTelegram());
                }
                return editTelegramCommand;
            }
        }

        public bool CanEditTelegram()
        {
            return true;
        }

        public void EditTelegram()
        {
            const DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Help;
            var wm = Caliburn.Micro.IoC.Get<IWindowManager>();
            var vm = new EditImportSettingsViewModel(importSettings, dialogButtons);
            // ShowDialog returns a nullable bool, so only an explicit true counts as OK. On any
            // other result only the notifications below run.
            var result = wm.ShowDialog(vm);
            if (result.HasValue && result.Value)
            {
                // After OK the settings view model is reverted, the strategy's data source is
                // rebuilt and the line header values are copied from the view model. This order
                // means the header values are read after the revert.
                TelegramImportSettingsViewModel.Revert();
                customTelegramStrategy.UpdateDataSource();
                HasLineHeader = TelegramImportSettingsViewModel.HasLinePrefix;
                LineHeader = TelegramImportSettingsViewModel.LinePrefix;
            }
            // These notifications are raised whatever the dialog result, so the field list and
            // child data sources are re-read either way.
            NotifyOfPropertyChange("AvailableFields");
            NotifyOfPropertyChange("ChildDataSources");

        }

        #endregion

        #region SaveableView Overrides

        public override bool HasChanges()
        {
            // IProjectedCrs is an interface, so != compares references: a different instance
            // counts as a change even if it describes the same system.
            if (customTelegramStrategy.InputCrs != selectedInputCrs)
            {
                return true;
            }

            // CanSave on the settings view model is what counts as pending edits to the telegram
            // settings.
            if (TelegramImportSettingsViewModel.CanSave())
            {
                return true;
            }
            return false;
        }

        public override void SaveChanges()
        {
            // UpdateDataSource runs last, after both the settings and InputCrs have been written.
            TelegramImportSettingsViewModel.Save();
            customTelegramStrategy.InputCrs = SelectedInputCrs;
            customTelegramStrategy.UpdateDataSource();
        }

        public override void RevertChanges()
        {
            // The CRS is always restored, but the settings view model is reverted only when
            // CanSave reports edits.
            SelectedInputCrs = customTelegramStrategy.InputCrs;
            if (TelegramImportSettingsViewModel.CanSave())
            {
                TelegramImportSettingsViewModel.Revert();
            }
        }

        #endregion


    }
}
