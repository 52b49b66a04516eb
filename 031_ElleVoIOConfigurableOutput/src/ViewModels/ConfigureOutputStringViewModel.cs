/*
 * Edits one OutputString: its name, prefix, delimiter, line ending, checksum flag and the ordered
 * list of field formatters. UpdateFromModel copies the model into local properties and builds a
 * field view model for each formatter. Save copies everything back and asks each field to save
 * itself, and CanSave compares the two sides to detect pending edits. Fields are added by
 * drag-and-drop into OutputFields or through AddField and removed through RemoveFieldCommand. The
 * whole configuration can be imported from or exported to an XML file.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.ConfigurableOutput.Models;

using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    /// <summary>
    /// Holds its own copies of the model's settings; the model changes only through Save or an
    /// import.
    /// </summary>
    public class ConfigureOutputStringViewModel : ViewModelBase
    {
        OutputString outputString;
        string name;
        bool hasDelimiter;
        DelimiterType delimiterType;
        string delimiter;
        bool appendChecksum;
        public ConfigureOutputStringViewModel(OutputString outputString)
        {
            OutputFields = new DataFormattersCollection();
            // Assigning the model here runs the setter, which replaces OutputFields and loads
            // every value from the model.
            OutputString = outputString;
        }
        public OutputString OutputString
        {
            get
            {
                return outputString;
            }
            // Setting a different model discards the current field view models and reloads
            // everything; assigning the same model does nothing.
            protected set
            {
                if (outputString != value)
                {
                    outputString = value;
                    OutputFields = new DataFormattersCollection();
                    UpdateFromModel();
                }
            }
        }
        public DataFormattersCollection OutputFields { get; protected set; }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }
        /// <summary>
        /// These four are plain auto-properties that raise no change notice themselves, which is
        /// why UpdateFromModel raises it for them explicitly.
        /// </summary>
        public bool HasPrefix { get; set; }
        public string Prefix { get; set; }
        public bool HasNewLine { get; set; }
        public NewLineType NewLineType { get; set; }

        /// <summary>
        /// The tuples pair each line-ending type with its display text for a selector.
        /// </summary>
        public IEnumerable<System.Tuple<NewLineType, string>> NewLineTypeOptions
        {
            get
            {
                yield return (NewLineType.CR, "CR").ToTuple();
                yield return (NewLineType.LF, "LF").ToTuple();
                yield return (NewLineType.CRLF, "CRLF").ToTuple();
                yield return (NewLineType.LFCR, "LFCR").ToTuple();
            }
        }
        public bool HasDelimiter
        {
            get
            {
                return hasDelimiter;
            }
            set
            {
                if (value != hasDelimiter)
                {
                    hasDelimiter = value;
                    OnPropertyChanged(nameof(HasDelimiter));
                    // IsCustomDelimeter depends on both HasDelimiter and DelimiterType, so both
                    // setters announce it too.
                    OnPropertyChanged(nameof(IsCustomDelimeter));
                }
            }
        }
        public DelimiterType DelimiterType
        {
            get
            {
                return delimiterType;
            }
            set
            {
                if (value != delimiterType)
                {
                    delimiterType = value;
                    OnPropertyChanged(nameof(DelimiterType));
                    OnPropertyChanged(nameof(IsCustomDelimeter));
                }
            }
        }
        /// <summary>
        /// Other is shown as Custom; only that choice makes the free-text Delimiter count in Save
        /// and CanSave.
        /// </summary>
        public IEnumerable<System.Tuple<DelimiterType, string>> DelimiterTypeOptions
        {
            get
            {
                yield return (DelimiterType.Comma, "Comma").ToTuple();
                yield return (DelimiterType.Tab, "Tab").ToTuple();
                yield return (DelimiterType.SemiColon, "Semicolon").ToTuple();
                yield return (DelimiterType.Colon, "Colon").ToTuple();
                yield return (DelimiterType.Space, "Space").ToTuple();
                yield return (DelimiterType.Other, "Custom").ToTuple();
            }
        }
        public string Delimiter
        {
            get
            {
                return delimiter;
            }
            set
            {
                if (value != delimiter)
                {
                    delimiter = value;
                    OnPropertyChanged(nameof(Delimiter));
                }
            }
        }
        public bool IsCustomDelimeter
        {
            get
            {
                // True only when delimiting is on and the custom type is chosen.
                return HasDelimiter && delimiterType == DelimiterType.Other;
            }
        }
        public bool AppendChecksum
        {
            get
            {
                return appendChecksum;
            }
            set
            {
                // Unlike the other setters, this one raises a change notice even when the value is
                // unchanged.
                appendChecksum = value;
                OnPropertyChanged(nameof(AppendChecksum));
            }
        }

        RelayCommand removeFieldCommand;
        public ICommand RemoveFieldCommand
        {
            get
            {
                if (removeFieldCommand == null)
                {
                    removeFieldCommand = new RelayCommand(
                        param =>
                        {
                            // A null parameter casts to null and is ignored by RemoveField; any
                            // other object that is not a field view model fails the cast.
                            RemoveField((DataFormatterViewModel)param);
                        });
                }
                return this.removeFieldCommand;
            }
        }

        private void RemoveField(DataFormatterViewModel field)
        {
            if (field != null)
            {
                // The field leaves the list before it is disposed, and the model's own list is
                // untouched until Save.
                OutputFields.Remove(field);
                field.Dispose();
            }
        }
        RelayCommand importSettingsCommand;
        public ICommand ImportSettingsCommand
        {
            get
            {
                if (this.importSettingsCommand == null)
                {
                    this.importSettingsCommand = new RelayCommand(
                        param => this.ImportSettings(), param => this.CanImportSettings());
                }
                return this.importSettingsCommand;
            }
        }
        void ImportSettings()
        {
            try
            {
                var filename = FileHelpers.GetOpenFileName("XML Files (*.xml)|*.xml", "Open File", "");
                if (!string.IsNullOrEmpty(filename) && System.IO.File.Exists(filename))
                {
                    // It reads the element named OutputStringConfiguration, the same name
                    // ExportSettings writes.
                    var elm = XDocumentHelper.LoadDocument(filename, "OutputStringConfiguration");
                    // The model is loaded directly, between OnUnloaded and OnLoaded, so any
                    // unsaved edits here are discarded when UpdateFromModel then reloads from it.
                    outputString.OnUnloaded();
                    this.outputString.FromXElement(elm);
                    outputString.OnLoaded();
                    this.UpdateFromModel();
                }
            }
            catch (Exception ex)
            {
                // Failures from the dialog, the file load or the model update are shown in an
                // error box instead of leaving the command.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public bool CanImportSettings()
        {
            return true;
        }
        RelayCommand exportSettingsCommand;
        public ICommand ExportSettingsCommand
        {
            get
            {
                if (this.exportSettingsCommand == null)
                {
                    this.exportSettingsCommand = new RelayCommand(
                        param => this.ExportSettings(), param => this.CanExportSettings());
                }
                return this.exportSettingsCommand;
            }
        }
        void ExportSettings()
        {
            try
            {
                var filename = FileHelpers.GetSaveFileName("XML Files (*.xml)|*.xml", null, "Save File");
                var elm = outputString.ToXElement("OutputStringConfiguration");
                // The document starts with a comment holding the current UTC time, formatted for
                // the user, and the project name.
                XDocumentHelper.SaveDocument(filename, new XComment($"{TimeController.UtcNow.ToUserString()} {Config.ProjectName}"), elm);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public bool CanExportSettings()
        {
            // Export is enabled only when nothing is pending, so the written file matches the
            // model and not unsaved edits.
            return !CanSave();
        }

        void UpdateFromModel()
        {
            this.Name = outputString.Name;
            this.HasPrefix = outputString.HasPrefix;
            this.Prefix = outputString.Prefix;
            this.HasDelimiter = outputString.HasDelimiter;
            this.DelimiterType = outputString.DelimiterType;
            this.Delimiter = outputString.Delimiter;
            this.HasNewLine = outputString.HasNewLine;
            this.NewLineType = outputString.NewLineType;
            OnPropertyChanged(nameof(HasPrefix));
            OnPropertyChanged(nameof(Prefix));
            OnPropertyChanged(nameof(HasNewLine));
            OnPropertyChanged(nameof(NewLineType));
            this.AppendChecksum = outputString.AppendChecksum;
            // Clearing first drops the field view models of the previous model state; a formatter
            // for which Create returns null gets no row.
            OutputFields.Clear();
            if (outputString.OutputFields != null)
            {
                foreach (var f in outputString.OutputFields)
                {
                    var viewModel = DataFormatterViewModel.Create(f);
                    if (viewModel != null)
                    {
                        OutputFields.Add(viewModel);
                    }
                }
            }
        }
        /// <summary>
        /// Null is ignored; a field is appended at the end of the list.
        /// </summary>
        internal void AddField(DataFormatterViewModel field)
        {
            if (field != null)
            {
                OutputFields.Add(field);
            }
        }
        public void Save()
        {
            /** NOTE: we are not created the data formatter associated with the view model here in case the view model has changed updating the model here
                    would cause the field to update instantly in the view cause duplicates to appear or fields to relocate within collection **/

            this.outputString.Name = this.Name;
            this.outputString.HasPrefix = this.HasPrefix;
            this.outputString.Prefix = this.Prefix;
            this.outputString.HasDelimiter = this.HasDelimiter;
            this.outputString.DelimiterType = this.DelimiterType;
            // The delimiter text is copied only for a custom delimiter; for the fixed types the
            // model's existing Delimiter is left as it is.
            if (this.DelimiterType == DelimiterType.Other)
            {
                this.outputString.Delimiter = this.Delimiter;
            }
            this.outputString.HasNewLine = this.HasNewLine;
            this.outputString.NewLineType = this.NewLineType;
            this.outputString.AppendChecksum = this.AppendChecksum;

            // A new list is built in view order, so a reordering made by drag-and-drop becomes the
            // model's order; each field saves its own edits before its formatter is collected.
            var list = new System.Collections.Generic.List<DataFormatter>();
            foreach (var d in this.OutputFields)
            {
                d.Save();
                list.Add(d.DataFormatter);
            }
            this.outputString.OutputFields = list;
        }
        public bool CanSave()
        {
            // Delimiter text counts as a change only when the custom type is selected, matching
            // what Save writes.
            bool canSave = outputString.Name != this.Name ||
                outputString.HasDelimiter != this.HasDelimiter || outputString.DelimiterType != this.DelimiterType || outputString.HasPrefix != this.HasPrefix || outputString.Prefix != this.Prefix ||
                outputString.HasNewLine != this.HasNewLine || outputString.NewLineType != this.NewLineType || outputString.AppendChecksum != this.AppendChecksum ||
                (this.DelimiterType == DelimiterType.Other && outputString.Delimiter != this.Delimiter);
            // Fields differ when the counts differ or when the formatter at a position is a
            // different object. For example, a model with A,B against a view with B,A differs at
            // position 0.
            var fieldsChanged = outputString.OutputFields.Count != OutputFields.Count;
            if (!fieldsChanged)
            {
                for (var i = 0; i < OutputFields.Count; i++)
                {
                    if (outputString.OutputFields[i] != OutputFields[i].DataFormatter)
                    {
                        fieldsChanged = true;
                        break;
                    }
                    else
                    {
                        // A field whose formatter object is unchanged can still have edits of its
                        // own, which its own CanSave reports.
                        if (OutputFields[i].CanSave())
                        {
                            fieldsChanged = true;
                            break;
                        }
                    }
                }
            }
            return canSave || fieldsChanged;
        }
    }
}
