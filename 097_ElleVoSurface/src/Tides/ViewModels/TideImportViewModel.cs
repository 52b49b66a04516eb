/*
 * Holds the column layout used to import tide files and keeps it between sessions in application
 * local storage. The constructor builds default settings (Date, Time and Elevation columns). It
 * then overlays any saved configuration and only after that wraps the result in an
 * ImportSettingsViewModel, so the editor starts from the loaded values. Save, revert and change
 * detection are handed to that editor. Saving also writes the settings back to local storage as
 * XML.
 */
using ElleVo.Common.ViewModels;
using ElleVo.Common;
using ElleVo.Framework.LocalStorage;
using ElleVo.Framework;
using System;
using System.Xml.Linq;

namespace ElleVo.Surface.Tides.ViewModels
{
    internal class TideImportViewModel : SaveableScreen
    {
        /// <summary>
        /// Key under which the settings XML is stored and looked up in application local storage.
        /// </summary>
        private const string TideImportSettings = "TideImportSettings";

        private readonly ILocalStorageProvider localStorageProvider;

        public TideImportViewModel()
            : base(DialogButtons.Apply | DialogButtons.Revert | DialogButtons.Save)
        {
            DisplayName = "Import Tides";

            var types = new[]
            {
                new FieldDefinitionDataType{ FieldType = FieldType.Date, Name = "Date" },
                new FieldDefinitionDataType{ FieldType = FieldType.Time, Name = "Time" },
                new FieldDefinitionDataType{ FieldType = FieldType.DateTime, Name = "DateTime" },
                new FieldDefinitionDataType{ FieldType = FieldType.Elevation, Name = "Elevation" },
                new FieldDefinitionDataType{ FieldType = FieldType.None, Name = "Ignore" }
            };

            // Types lists the column kinds offered to the user. "Ignore" maps to FieldType.None,
            // so that column is skipped.
            Settings = new ImportSettings { Types = types };

            // Set Default FieldDefinitions
            Settings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Date) { Name = "Date", UnitName = "yyyy-MM-dd" });
            Settings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Time) { Name = "Time", UnitName = "HH:mm:ss" });
            Settings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Elevation) { Name = "Elevation", UnitName = "Metre" });

            // Resolved from the Caliburn.Micro container. A null result is tolerated: the load and
            // save helpers then do nothing.
            localStorageProvider = Caliburn.Micro.IoC.Get<ILocalStorageProvider>();

            // Must run before ImportSettingsVM is built, so the editor shows the stored settings
            // rather than the defaults.
            LoadUserConfig();

            ImportSettingsVM = new ImportSettingsViewModel(Settings, false, true, false);
        }

        public ImportSettingsViewModel ImportSettingsVM { get; }

        public ImportSettings Settings { get; }

        /// <summary>
        /// If no entry exists, or it cannot be read or applied, the exception is swallowed and the
        /// defaults stay in place.
        /// </summary>
        private void LoadUserConfig()
        {
            if (localStorageProvider == null)
            {
                return;
            }

            if (localStorageProvider.ApplicationLocalStorage.Exists(TideImportSettings))
            {
                try
                {
                    XElement element = localStorageProvider.ApplicationLocalStorage.Get<XElement>(TideImportSettings);
                    Settings.FromXElement(element);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Serializes Settings under a "Config" root element, stores it under the settings key and
        /// persists the store. Storage failures are swallowed, so the in-memory settings still hold
        /// the edits.
        /// </summary>
        private void SaveUserConfig()
        {
            if (localStorageProvider == null)
            {
                return;
            }

            try
            {
                localStorageProvider.ApplicationLocalStorage.Store(TideImportSettings, Settings.ToXElement("Config"));
                localStorageProvider.ApplicationLocalStorage.Persist();
            }
            catch
            {

            }
        }

        public override bool HasChanges()
        {
            return ImportSettingsVM.CanSave();
        }

        public override void SaveChanges()
        {
            // The editor saves first, so the XML written next reflects its committed state.
            ImportSettingsVM.Save();

            SaveUserConfig();
        }

        public override void RevertChanges()
        {
            ImportSettingsVM.Revert();
        }
    }
}
