/*
 * A view model that binds a TextFileSchema's settings to a form and writes every edit straight
 * into the schema object it was given. Most setters skip unchanged values and also notify the
 * derived Visibility properties, so dependent sections of the form appear or collapse. The Options
 * properties supply value-label pairs for choice lists. The five delimiter flags act as one
 * exclusive choice over FieldDelimiter. The fixed-width field list is edited through lazily
 * created commands that renumber the fields after every change.
 */
using Caliburn.Micro;
using ElleVo.Common.Collections;
using ElleVo.Common.Commands;
using ElleVo.Common.TextFile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Framework.TextFileParser.ViewModels
{
    public sealed class TextFileSchemaViewModel : Screen
    {
        private RelayCommand addFixedFieldCommand;
        private RelayCommand removeFixedFieldCommand;
        private RelayCommand moveFixedFieldUpCommand;
        private RelayCommand moveFixedFieldDownCommand;
        private FixedField selectedFixedField;
        private Visibility inputSectionVisibility;
        private Visibility outputSectionVisibility;

        /// <summary>
        /// Unless the caller asks otherwise, input sections are shown and output sections are
        /// hidden. These flags only set the two section visibilities.
        /// </summary>
        public TextFileSchemaViewModel(TextFileSchema textFileSchema, bool showInputSections = true, bool showOutputSections = false)
        {
            DisplayName = "Text File Format";
            TextFileSchema = textFileSchema;
            InputSectionVisibility = showInputSections ? Visibility.Visible : Visibility.Collapsed;
            OutputSectionVisibility = showOutputSections ? Visibility.Visible : Visibility.Collapsed;

            // FixedFields is built over the schema's own field list. The fields are numbered
            // immediately, so FieldNum runs 1, 2, 3 in list order from the start.
            FixedFields = new ObservableCollectionProxy<FixedField>(textFileSchema.FixedFields);
            SetFieldNums();
        }

        public TextFileSchema TextFileSchema { get; }

        public IEnumerable<Tuple<FieldDelimiterType, string>> FieldDelimiterTypeOptions
        {
            get
            {
                yield return Tuple.Create(FieldDelimiterType.Delimited, "Delimited");
                yield return Tuple.Create(FieldDelimiterType.FixedWidth, "Fixed width");
            }
        }

        /// <summary>
        /// Switching the delimiter type also notifies both visibility properties, so the delimiter
        /// section and the fixed-width section each re-check whether they should show.
        /// </summary>
        public FieldDelimiterType FieldDelimiterType
        {
            get => TextFileSchema.FieldDelimiterType;
            set
            {
                if (TextFileSchema.FieldDelimiterType == value)
                    return;
                TextFileSchema.FieldDelimiterType = value;
                NotifyOfPropertyChange(nameof(FieldDelimiterType));
                NotifyOfPropertyChange(nameof(DelimiterVisibility));
                NotifyOfPropertyChange(nameof(FixedWidthVisibility));
            }
        }

        public Visibility DelimiterVisibility => FieldDelimiterType == FieldDelimiterType.Delimited ? Visibility.Visible : Visibility.Collapsed;

        public Visibility FixedWidthVisibility => FieldDelimiterType == FieldDelimiterType.FixedWidth ? Visibility.Visible : Visibility.Collapsed;

        public IEnumerable<Tuple<FieldDelimiter, string>> FieldDelimiterOptions
        {
            get
            {
                yield return Tuple.Create(FieldDelimiter.Comma, "Comma");
                yield return Tuple.Create(FieldDelimiter.Tab, "Tab");
                yield return Tuple.Create(FieldDelimiter.Space, "Space");
                yield return Tuple.Create(FieldDelimiter.Semicolon, "Semicolon");
                yield return Tuple.Create(FieldDelimiter.Other, "Other");
            }
        }

        /// <summary>
        /// This is the private backing for the five HasFieldDelimiterType flags. A change notifies
        /// all of them, so checking one clears whichever check box was set before.
        /// </summary>
        private FieldDelimiter FieldDelimiter
        {
            get => TextFileSchema.FieldDelimiter;
            set
            {
                if (TextFileSchema.FieldDelimiter == value)
                    return;
                TextFileSchema.FieldDelimiter = value;
                NotifyOfPropertyChange(nameof(FieldDelimiter));
                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeComma));
                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeTab));
                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeSpace));
                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeSemicolon));
                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeOther));
            }
        }

        /// <summary>
        /// Checking this flag sets the delimiter to Comma. Unchecking it sets the delimiter to None
        /// only when Comma is current. For example, with Tab selected, unchecking Comma changes
        /// nothing, while checking Comma switches Tab to Comma. The other four flags follow the
        /// same pattern.
        /// </summary>
        public bool HasFieldDelimiterTypeComma
        {
            get { return FieldDelimiter == FieldDelimiter.Comma; }
            set
            {
                if (value)
                    FieldDelimiter = FieldDelimiter.Comma;
                else if (FieldDelimiter == FieldDelimiter.Comma)
                    FieldDelimiter = FieldDelimiter.None;

                // This notifies even when FieldDelimiter did not change, such as checking an
                // already-selected Comma, so the bound check box re-reads its actual state.
                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeComma));
            }
        }

        public bool HasFieldDelimiterTypeTab
        {
            get { return FieldDelimiter == FieldDelimiter.Tab; }
            set
            {
                if (value)
                    FieldDelimiter = FieldDelimiter.Tab;
                else if (FieldDelimiter == FieldDelimiter.Tab)
                    FieldDelimiter = FieldDelimiter.None;

                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeTab));
            }
        }
        public bool HasFieldDelimiterTypeSpace
        {
            get { return FieldDelimiter == FieldDelimiter.Space; }
            set
            {
                if (value)
                    FieldDelimiter = FieldDelimiter.Space;
                else if (FieldDelimiter == FieldDelimiter.Space)
                    FieldDelimiter = FieldDelimiter.None;

                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeSpace));
            }
        }

        public bool HasFieldDelimiterTypeSemicolon
        {
            get { return FieldDelimiter == FieldDelimiter.Semicolon; }
            set
            {
                if (value)
                    FieldDelimiter = FieldDelimiter.Semicolon;
                else if (FieldDelimiter == FieldDelimiter.Semicolon)
                    FieldDelimiter = FieldDelimiter.None;

                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeSemicolon));
            }
        }

        public bool HasFieldDelimiterTypeOther
        {
            get { return FieldDelimiter == FieldDelimiter.Other; }
            set
            {
                if (value)
                    FieldDelimiter = FieldDelimiter.Other;
                else if (FieldDelimiter == FieldDelimiter.Other)
                    FieldDelimiter = FieldDelimiter.None;

                NotifyOfPropertyChange(nameof(HasFieldDelimiterTypeOther));
            }
        }

        /// <summary>
        /// The schema stores a single character. Typed text is converted with ToChar and compared
        /// first, so input that is equal to the stored value raises no notification.
        /// </summary>
        public string FieldDelimiterOther
        {
            get { return TextFileSchema.FieldDelimiterOther.ToStringEx(); }
            set
            {
                var newValue = value.ToChar();
                if (TextFileSchema.FieldDelimiterOther == newValue)
                    return;
                TextFileSchema.FieldDelimiterOther = newValue;
                NotifyOfPropertyChange(nameof(FieldDelimiterOther));
            }
        }

        /// <summary>
        /// Unlike the other setters, this one has no equality check and notifies on every
        /// assignment.
        /// </summary>
        public bool IncludeHeaderOnOutput
        {
            get => TextFileSchema.IncludeHeaderOnOutput;
            set
            {
                TextFileSchema.IncludeHeaderOnOutput = value;
                NotifyOfPropertyChange(nameof(IncludeHeaderOnOutput));
            }
        }

        public ObservableCollectionProxy<FixedField> FixedFields { get; }
        /// <summary>
        /// The selection drives the CanExecute checks of the remove, move-up and move-down
        /// commands.
        /// </summary>
        public FixedField SelectedFixedField
        {
            get { return selectedFixedField; }
            set
            {
                if (Equals(value, selectedFixedField)) return;
                selectedFixedField = value;
                NotifyOfPropertyChange(nameof(SelectedFixedField));
            }
        }

        public IEnumerable<Tuple<HeaderRowOption, string>> HeaderRowOptions
        {
            get
            {
                yield return Tuple.Create(HeaderRowOption.FixedNumberOfRows, "Fixed number of rows");
                yield return Tuple.Create(HeaderRowOption.HeaderPrefix, "Header rows have prefix");
                yield return Tuple.Create(HeaderRowOption.RowsAboveFirstBlankLine, "First blank line indicates end of header");
            }
        }

        /// <summary>
        /// Changing the header option notifies both visibility properties, so the row-count box
        /// shows for FixedNumberOfRows, the prefix box shows for HeaderPrefix, and neither shows
        /// for the blank-line option.
        /// </summary>
        public HeaderRowOption HeaderRowOption
        {
            get => TextFileSchema.HeaderRowOption;
            set
            {
                if (TextFileSchema.HeaderRowOption == value)
                    return;
                TextFileSchema.HeaderRowOption = value;
                NotifyOfPropertyChange(nameof(HeaderRowOption));
                NotifyOfPropertyChange(nameof(FixedNumberOfHeaderRowsVisibility));
                NotifyOfPropertyChange(nameof(HeaderRowPrefixVisibility));
            }
        }

        public Visibility FixedNumberOfHeaderRowsVisibility => HeaderRowOption == HeaderRowOption.FixedNumberOfRows ? Visibility.Visible : Visibility.Collapsed;

        public Visibility HeaderRowPrefixVisibility => HeaderRowOption == HeaderRowOption.HeaderPrefix ? Visibility.Visible : Visibility.Collapsed;

        public Visibility InputSectionVisibility
        {
            get { return inputSectionVisibility; }
            set
            {
                if (value == inputSectionVisibility)
                    return;
                inputSectionVisibility = value;
                NotifyOfPropertyChange(nameof(InputSectionVisibility));
            }
        }

        public Visibility OutputSectionVisibility
        {
            get { return outputSectionVisibility; }
            set
            {
                if (value == outputSectionVisibility)
                    return;
                outputSectionVisibility = value;
                NotifyOfPropertyChange(nameof(OutputSectionVisibility));
            }
        }

        /// <summary>
        /// There is no range check, so any integer, including zero or a negative value, is stored
        /// as given.
        /// </summary>
        public int FixedNumberOfHeaderRows
        {
            get => TextFileSchema.FixedNumberOfHeaderRows;
            set
            {
                if (TextFileSchema.FixedNumberOfHeaderRows == value)
                    return;
                TextFileSchema.FixedNumberOfHeaderRows = value;
                NotifyOfPropertyChange(nameof(FixedNumberOfHeaderRows));
            }
        }

        /// <summary>
        /// This uses the same single-character conversion and equality check as
        /// FieldDelimiterOther, storing the result in HeaderRowPrefix.
        /// </summary>
        public string HeaderRowPrefix
        {
            get { return TextFileSchema.HeaderRowPrefix.ToStringEx(); }
            set
            {
                var newValue = value.ToChar();
                if (TextFileSchema.HeaderRowPrefix == newValue)
                    return;
                TextFileSchema.HeaderRowPrefix = newValue;
                NotifyOfPropertyChange(nameof(HeaderRowPrefix));
            }
        }

        public IEnumerable<Tuple<DataRowOption, string>> DataRowOptions
        {
            get
            {
                yield return Tuple.Create(DataRowOption.AfterHeader, "After header");
                yield return Tuple.Create(DataRowOption.HasPrefix, "Data rows have prefix");
            }
        }

        /// <summary>
        /// Only the HasPrefix option makes the data-row prefix box visible, so this setter
        /// re-notifies that visibility.
        /// </summary>
        public DataRowOption DataRowOption
        {
            get => TextFileSchema.DataRowOption;
            set
            {
                if (TextFileSchema.DataRowOption == value)
                    return;
                TextFileSchema.DataRowOption = value;
                NotifyOfPropertyChange(nameof(DataRowOption));
                NotifyOfPropertyChange(nameof(DataRowPrefixVisibility));
            }
        }

        public Visibility DataRowPrefixVisibility => DataRowOption == DataRowOption.HasPrefix ? Visibility.Visible : Visibility.Collapsed;

        public string DataRowPrefix
        {
            get { return TextFileSchema.DataRowPrefix.ToStringEx(); }
            set
            {
                var newValue = value.ToChar();
                if (TextFileSchema.DataRowPrefix == newValue)
                    return;
                TextFileSchema.DataRowPrefix = newValue;
                NotifyOfPropertyChange(nameof(DataRowPrefix));
            }
        }

        /// <summary>
        /// The command is created on first access and cached, so the view always binds to the same
        /// instance. Adding is always allowed.
        /// </summary>
        public ICommand AddFixedFieldCommand
        {
            get
            {
                return addFixedFieldCommand ??
                    (addFixedFieldCommand = new RelayCommand(
                        param => AddFixedField(),
                        param => CanAdd()));
            }
        }

        /// <summary>
        /// A new field is constructed from the last field when one exists and with defaults
        /// otherwise. Renumbering then gives it the next number, so it becomes field 4 after three
        /// fields.
        /// </summary>
        private void AddFixedField()
        {
            var lastField = FixedFields.LastOrDefault();
            if (lastField != null)
                FixedFields.Add(new FixedField(lastField));
            else
                FixedFields.Add(new FixedField());
            SetFieldNums();
        }

        public bool CanAdd() => true;

        public ICommand RemoveFixedFieldCommand
        {
            get
            {
                return removeFixedFieldCommand ??
                    (removeFixedFieldCommand = new RelayCommand(
                        param => RemoveFixedField(),
                        param => CanRemove()));
            }
        }

        private void RemoveFixedField()
        {
            // CanRemove keeps this from running without a selection. Renumbering closes the gap:
            // removing field 2 of 3 turns the old field 3 into field 2.
            FixedFields.Remove(SelectedFixedField);
            SetFieldNums();
        }

        public bool CanRemove() => SelectedFixedField != null;

        public ICommand MoveFixedFieldUpCommand
        {
            get
            {
                return moveFixedFieldUpCommand ??
                    (moveFixedFieldUpCommand = new RelayCommand(
                        param => MoveUp(),
                        param => CanMoveUp()));
            }
        }

        private void MoveUp()
        {
            // Guards against a direct call with no selection, because IndexOf needs an item to
            // locate.
            if (SelectedFixedField == null) return;

            var ndx = FixedFields.IndexOf(SelectedFixedField);
            // Index 0 cannot move up. Renumbering afterward matches numbers to positions: moving C
            // up in [A, B, C] gives [A, C, B], numbered 1, 2, 3, so C becomes field 2.
            if (ndx > 0)
                FixedFields.Move(ndx, ndx - 1);
            SetFieldNums();
        }

        /// <summary>
        /// The command is disabled when nothing is selected or when the selected field is already
        /// first.
        /// </summary>
        public bool CanMoveUp() => SelectedFixedField != null && FixedFields.IndexOf(SelectedFixedField) != 0;

        public ICommand MoveFixedFieldDownCommand
        {
            get
            {
                return moveFixedFieldDownCommand ??
                    (moveFixedFieldDownCommand = new RelayCommand(
                        param => MoveDown(),
                        param => CanMoveDown()));
            }
        }

        private void MoveDown()
        {
            if (SelectedFixedField == null) return;

            var ndx = FixedFields.IndexOf(SelectedFixedField);
            // The last index cannot move down, so a field already at the end stays where it is.
            if (ndx < FixedFields.Count - 1)
                FixedFields.Move(ndx, ndx + 1);
            SetFieldNums();
        }

        /// <summary>
        /// The command is disabled when nothing is selected or when the selected field is already
        /// last.
        /// </summary>
        public bool CanMoveDown() => SelectedFixedField != null && FixedFields.IndexOf(SelectedFixedField) != FixedFields.Count - 1;

        /// <summary>
        /// Assigns FieldNum values starting at 1 in current list order and overwrites any stored
        /// numbers. Every add, remove and move calls this, so the numbers always match list
        /// positions.
        /// </summary>
        private void SetFieldNums()
        {
            var fieldNum = 1;
            foreach (var f in FixedFields)
            {
                f.FieldNum = fieldNum;
                fieldNum++;
            }
        }
    }
}
