/*
 * Wizard page for the file-parse settings of an import: it hosts the settings editor and previews
 * the first selected file, once as raw text lines and once as a grid parsed with the current field
 * definitions. UpdateColumns rebuilds the preview on a worker thread and marshals grid column
 * changes to the UI dispatcher; it runs once from the constructor and again after each Apply. Save
 * copies StartRow into the import settings and saves the settings editor; it runs on Apply and
 * when the wizard moves forward off this page. The settings can also be saved to or loaded from a
 * file chosen in a dialog.
 */
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModels;
using ElleVo.Framework;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElleVo.Acoustics.ViewModels
{
    class ImportFileSettingsWizardScreenViewModel : WizardScreen
    {
        public ImportFileSettingsWizardScreenViewModel(SvImportSettings importSettings, string firstFileName)
        {
            Priority = 1; //This always appears first after the selection of files
            DisplayName = "File Settings";
            ColumnCollection = new ObservableCollection<DataGridColumn>();
            Rows = new BindableCollection<List<string>>();
            TextLines = new BindableCollection<string>();


            this.importSettings = importSettings;
            //Settings import
            ImportFileSettingsVM = new ImportSettingsViewModel(importSettings.Settings, true, true, false);

            this.fileName = firstFileName;

            // The preview is built off the UI thread so a large file does not block page creation.
            Task.Run(() => UpdateColumns());
        }       

        #region Methods
        
        public ImportSettingsViewModel ImportFileSettingsVM { get; private set; }
        public ObservableCollection<DataGridColumn> ColumnCollection { get; private set; }
        /// <summary>
        /// Setting StartRow does not rebuild the preview by itself; it takes effect after Apply and
        /// is stored into the import settings only by Save.
        /// </summary>
        public int StartRow
        {
            get { return startRow; }
            set
            {
                startRow = value;
                NotifyOfPropertyChange("StartRow");
            }
        }

        public BindableCollection<List<string>> Rows { get; private set; }
        public BindableCollection<string> TextLines { get; private set; }

        /// <summary>
        /// Columns follow the configured field definitions, one per definition, headed with its
        /// field type.
        /// </summary>
        private async Task UpdateColumns()
        {
            //Clear our existing columns
            Application.Current.Dispatcher.Invoke(() =>
            {
                ColumnCollection.Clear();
            });

            Rows.Clear();

            List<string> newTextLines = new List<string>();

            List<FieldDefinition> fields = importSettings.Settings.FieldDefinitions;

            int fi = 0;
            foreach(var fd in fields)
            {
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                    { 
                        var c = new DataGridTextColumn();
                        c.Header = String.Format("{0}", fd.FieldType);
                        // The indexer path reads an element of the row's List<string>, so each
                        // grid row is one parsed line and each column one of its values.
                        c.Binding = new Binding(String.Format("[{0}]", fi));
                        ColumnCollection.Add(c);
                    }             
                 , DispatcherPriority.Background);

                fi++;
            }

            using (var sr = new StreamReader(fileName))
            {
                for (int i = 0; !sr.EndOfStream && i < StartRow + 500; i++)
                {
                    var line = await sr.ReadLineAsync();
                    newTextLines.Add(line);

                    var values = ImportHelpers.ParseLine(line, importSettings.Settings);
                    // Lines that fail to parse, where ParseLine returns null, still appear in the
                    // raw text but get no grid row.
                    if (values != null && i >= StartRow)
                    {
                        // A value that throws while being turned into text drops that whole row,
                        // silently, rather than ending the preview.
                        try
                        {
                            List<string> rowValues = new List<string>();
                            foreach (FieldDefinition fd in values)
                            {           
                                rowValues.Add(fd.GetFieldStringValue());
                            }
                            Rows.Add(rowValues);
                        }
                        catch { }
                    }
                }
            }

            //Check if we lost our StartRow here
            var savedStartRow = StartRow;
            // Clearing the raw text list can reset a bound selection and with it StartRow, which
            // is why the value was saved just above.
            TextLines.Clear();
            TextLines.AddRange(newTextLines);
            // Pads with empty lines so the start row always has a line to point at: a 3-line file
            // with StartRow 5 gets two blank entries.
            while (TextLines.Count < StartRow)
            {
                TextLines.Add(string.Empty);
            }
            // Restores the saved value and raises its change again, so the view shows the start
            // row the user chose.
            StartRow = savedStartRow;

        }

        public ICommand ApplyCommand
        {
            get
            {
                if (applyCommand == null)
                {
                    applyCommand = new AsyncDelegateCommand(async () =>
                        await Apply(),
                    () => CanApply());
                }
                return applyCommand;
            }
        }

        /// <summary>
        /// Saves first so UpdateColumns parses with the settings just edited, then rebuilds the
        /// preview.
        /// </summary>
        private async Task Apply()
        {
            Save();
            await UpdateColumns();
        }

        public bool CanApply()
        {
            return true;
        }

        /// <summary>
        /// Subscribes only while this page is active, and OnDeactivate removes the handler again,
        /// so an inactive page does not react to navigation.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            if (Parent is IWizardWindow)
            {
                (Parent as IWizardWindow).LeavingPageForward += OnLeavingPageForward;
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (Parent is IWizardWindow)
            {
                (Parent as IWizardWindow).LeavingPageForward -= OnLeavingPageForward;
            }
        }

        /// <summary>
        /// The wizard raises this for whichever page it is leaving, so saving happens only when
        /// that page is this one.
        /// </summary>
        private void OnLeavingPageForward(object sender, IWizardScreen e)
        {
            //if we are Leaving Page forward then save
            if (this == e)
            {
                Save();
            }
        }

        public override void Save()
        {
            //save startrow on SvImportSettings as that's a beter place to hold it
            importSettings.StartLine = StartRow;
            ImportFileSettingsVM.Save();
        }

        /// <summary>
        /// Nothing is written if the dialog is cancelled; otherwise the settings editor writes its
        /// settings to the chosen path.
        /// </summary>
        public void SaveToFile()
        {
            var filter = new CommonFileDialogFilter("Orbis Import Settings Files", "*.4di");
            var dlg = new CommonSaveFileDialog();
            dlg.Title = "Save File Parse Settings";
            dlg.AddToMostRecentlyUsedList = true;
            dlg.DefaultDirectory = Common.Config.LocalDataProjectFolder;
            dlg.EnsureFileExists = false;
            dlg.EnsurePathExists = true;
            dlg.EnsureReadOnly = false;
            dlg.EnsureValidNames = true;
            dlg.ShowPlacesList = true;
            dlg.Filters.Add(filter);

            var result = dlg.ShowDialog();

            if (result == CommonFileDialogResult.Ok)
            {
                ImportFileSettingsVM.SaveToFile(dlg.FileName);
            }
        }

        /// <summary>
        /// The dialog insists the file exists; the settings editor then loads it. The preview is
        /// not rebuilt here.
        /// </summary>
        public void LoadFromFile()
        {
            CommonFileDialogFilter filter = new CommonFileDialogFilter("Orbis Import Settings Files", "*.4di");

            var dlg = new CommonOpenFileDialog();
            dlg.Title = "Load File Parse Settings";
            dlg.IsFolderPicker = false;
            dlg.AddToMostRecentlyUsedList = true;
            dlg.AllowNonFileSystemItems = false;
            dlg.DefaultDirectory = Common.Config.LocalDataProjectFolder;
            dlg.EnsureFileExists = true;
            dlg.EnsurePathExists = true;
            dlg.EnsureReadOnly = false;
            dlg.EnsureValidNames = true;
            dlg.Multiselect = false;
            dlg.ShowPlacesList = true;
            dlg.Filters.Add(filter);

            var result = dlg.ShowDialog();

            if (result == CommonFileDialogResult.Ok)
            {
                ImportFileSettingsVM.LoadFromFile(dlg.FileName);
            }
        }
        #endregion

        #region Fields

        private string fileName;
        private SvImportSettings importSettings;
        private int startRow;
        private AsyncDelegateCommand applyCommand;
        #endregion      
    }
}
