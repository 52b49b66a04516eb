/*
 * Lets a user edit an ImportSettings model through buffered copies. The constructor and Revert
 * copy values and wrapped field definitions in, and Save writes changed values back, rebuilds the
 * model's field list in the edited order and calls NotifyChanged. CanSave reports whether anything
 * differs from the model, and the model's Changed event runs Revert until Dispose unsubscribes.
 * The add, remove and move commands edit FieldDefinitions and set listChanged, while the
 * IDataErrorInfo indexer checks the line prefix against delimiter characters and feeds IsError and
 * IsValid.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.TextFile;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.Common.ViewModels
{
    public class ImportSettingsViewModel : BindableObject, IDisposable, IDataErrorInfo
    {
        /// <summary>
        /// The model being edited. Most values here are copies written back only by Save;
        /// SelectedFieldDefinitionType is the exception and reads and writes this object directly.
        /// </summary>
        protected ImportSettings importSettings;

        /// <summary>
        /// Set by Add, Remove, MoveUp and MoveDown, and cleared by Save and Revert. It lets CanSave
        /// report reordered, added or removed items, which no item's HasChanges can show.
        /// </summary>
        private bool listChanged;

        private FieldDefinitionViewModel selectedFieldDefinition;
        private Delimiter selectedDelimiter;
        private CultureInfo cultureInfo;
        private bool showMultiplier;
        private bool showSigma;
        private bool showTag;
        private string customDelimiter;
        private string name;
        private bool hasLinePrefix;
        /// <summary>
        /// Backing field of the LinePrefix property.
        /// </summary>
        private string lineHeader;
        private int headerRowCount;

        #region Validation

        /// <summary>
        /// One bit per validated property, so propertyError can record several failing properties
        /// at once. LineHeader is the only member, so the view-model is in error exactly when that
        /// bit is set.
        /// </summary>
        [Flags]
        private enum PropertyFields
        {
            LineHeader = 0x0001
        }

        /// <summary>
        /// Holds the bits of properties that failed their last indexer check. A bit stays set until
        /// the indexer checks that property again and it passes.
        /// </summary>
        private PropertyFields propertyError = 0x0000;
        /// <summary>
        /// Recomputed from propertyError at the end of every indexer call, and read by IsError.
        /// </summary>
        private bool error;

        #endregion Validation

        #region Constructor 

        /// <summary>
        /// Assigns each value through its property setter, so every one raises its notification.
        /// Each model field definition is wrapped by FieldDefinitionViewModelFactory. The Changed
        /// subscription keeps this instance reachable from the model until Dispose removes it.
        /// </summary>
        public ImportSettingsViewModel(ImportSettings importSettings, bool showTag = true, bool showMultiplier = true, bool showSigma = false)
        {
            this.importSettings = importSettings;
            // The ObservableCollection constructor copies the sequence, so later changes to the
            // model's lists do not show up in these collections.
            this.Types = new System.Collections.ObjectModel.ObservableCollection<FieldDefinitionDataType>(importSettings.Types);
            this.DelimiterOptions = new System.Collections.ObjectModel.ObservableCollection<Delimiter>(ImportSettings.DelimiterOptions);
            this.AvailableCultures = new System.Collections.ObjectModel.ObservableCollection<CultureInfo>(ImportSettings.AvailableCultures);
            this.FieldDefinitions = new System.Collections.ObjectModel.ObservableCollection<FieldDefinitionViewModel>();
            foreach (var field in importSettings.FieldDefinitions)
            {
                this.FieldDefinitions.Add(FieldDefinitionViewModelFactory.Create(field));
            }
            this.SelectedDelimiter = this.importSettings.Delimiter;
            this.CustomDelimiter = this.importSettings.CustomDelimiter;
            // Looks the model's culture up by Name, so the selection is an element of
            // AvailableCultures. If the name is not in the list, the invariant culture is used.
            // The model's CultureInfo must not be null here.
            this.CultureInfo = AvailableCultures.FirstOrDefault(i => i.Name == this.importSettings.CultureInfo.Name) ?? CultureInfo.InvariantCulture;
            this.Name = this.importSettings.Name;
            this.listChanged = false;
            this.HasLinePrefix = this.importSettings.HasLinePrefix;
            this.LinePrefix = this.importSettings.LinePrefix;
            this.HeaderRowCount = importSettings.HeaderRowCount;

            this.showTag = showTag;
            this.showMultiplier = showMultiplier;
            this.showSigma = showSigma;

            // Subscribed after all values are copied. From then on, any Changed raised by the
            // model reloads this view-model through Revert.
            this.importSettings.Changed += OnModelChanged;
        }

        /// <summary>
        /// Detaches from the model's Changed event; afterwards, model changes no longer reach
        /// Revert.
        /// </summary>
        public void Dispose()
        {
            if (this.importSettings != null)
            {
                this.importSettings.Changed -= OnModelChanged;
            }
        }

        #endregion Constructor

        #region Properties

        public System.Collections.ObjectModel.ObservableCollection<string> SplitField { get; set; }

        /// <summary>
        /// Gets the types.
        /// </summary>
        /// <value>The types.</value>
        public System.Collections.ObjectModel.ObservableCollection<FieldDefinitionDataType> Types { get; }

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>The fields.</value>
        public System.Collections.ObjectModel.ObservableCollection<FieldDefinitionViewModel> FieldDefinitions { get; }

        public FieldDefinitionViewModel SelectedFieldDefinition
        {
            get
            {
                return this.selectedFieldDefinition;
            }
            set
            {
                this.selectedFieldDefinition = value;
                this.RaisePropertyChanged("SelectedFieldDefinition");
            }
        }

        /// <summary>
        /// Gets the delimiter options.
        /// </summary>
        /// <value>The delimiter options.</value>
        public System.Collections.ObjectModel.ObservableCollection<Delimiter> DelimiterOptions { get; }

        /// <summary>
        /// Also notifies IsCustom, which is derived from this value, so anything bound to IsCustom
        /// refreshes.
        /// </summary>
        public Delimiter SelectedDelimiter
        {
            get
            {
                return this.selectedDelimiter;
            }
            set
            {
                this.selectedDelimiter = value;
                this.NotifyOfPropertyChange("SelectedDelimiter");
                this.NotifyOfPropertyChange("IsCustom");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<CultureInfo> AvailableCultures { get; }

        /// <summary>
        /// Compares by Name, not by reference. Assigning a different CultureInfo object with the
        /// same name, or null over null, keeps the old instance and raises no notification.
        /// </summary>
        public CultureInfo CultureInfo
        {
            get
            {
                return this.cultureInfo;
            }
            set
            {
                string currentName = cultureInfo != null ? cultureInfo.Name : null;
                if (currentName == (value != null ? value.Name : null))
                {
                    return;
                }
                this.cultureInfo = value;
                this.RaisePropertyChanged("CultureInfo");
            }
        }

        public bool ShowMultiplier
        {
            get
            {
                return this.showMultiplier;
            }
            set
            {
                this.showMultiplier = value;
                this.RaisePropertyChanged("ShowMultiplier");
            }
        }

        public bool ShowSigma
        {
            get
            {
                return this.showSigma;
            }
            set
            {
                this.showSigma = value;
                this.RaisePropertyChanged("ShowSigma");
            }
        }

        public bool ShowTag
        {
            get
            {
                return this.showTag;
            }
            set
            {
                this.showTag = value;
                this.RaisePropertyChanged("ShowTag");
            }
        }

        /// <summary>
        /// Derived from SelectedFieldDefinitionType, whose setter raises the notification for this
        /// property and for IsDelimited.
        /// </summary>
        public bool IsFixedSize => this.SelectedFieldDefinitionType == FieldDefinitionType.FixedLength;

        public bool IsDelimited => this.SelectedFieldDefinitionType == FieldDefinitionType.Delimited;

        public bool IsCustom => this.SelectedDelimiter == Delimiter.Custom;

        public string CustomDelimiter
        {
            get
            {
                return this.customDelimiter;
            }
            set
            {
                this.customDelimiter = value;
                this.RaisePropertyChanged("CustomDelimiter");
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        public bool HasLinePrefix
        {
            get
            {
                return this.hasLinePrefix;
            }
            set
            {
                this.hasLinePrefix = value;
                this.NotifyOfPropertyChange("HasLinePrefix");
            }
        }

        public string LinePrefix
        {
            get
            {
                return this.lineHeader;
            }
            set
            {
                this.lineHeader = value;
                this.RaisePropertyChanged("LinePrefix");
            }
        }

        public int HeaderRowCount
        {
            get
            {
                return this.headerRowCount;
            }
            set
            {
                this.headerRowCount = value;
                this.RaisePropertyChanged("HeaderRowCount");
            }
        }

        /// <summary>
        /// Unlike the other editable values, this one writes straight to the model. It is not
        /// buffered, not compared in CanSave and not restored by Revert. Assigning the current
        /// value returns early without notifications.
        /// </summary>
        public FieldDefinitionType SelectedFieldDefinitionType
        {
            get
            {
                return this.importSettings.SelectedFieldDefinitionType;
            }
            set
            {
                if (this.importSettings.SelectedFieldDefinitionType == value)
                {
                    return;
                }

                this.importSettings.SelectedFieldDefinitionType = value;
                this.NotifyOfPropertyChange("SelectedFieldDefinitionType");
                this.NotifyOfPropertyChange("IsFixedSize");
                this.NotifyOfPropertyChange("IsDelimited");
            }
        }

        /// <summary>
        /// Each enumeration yields fresh (value, display text) pairs, listed in the order yielded
        /// here.
        /// </summary>
        public IEnumerable<Tuple<FieldDefinitionType, string>> FieldDefinitionTypeOptions
        {
            get
            {
                yield return Tuple.Create(FieldDefinitionType.Delimited, "Delimited");
                yield return Tuple.Create(FieldDefinitionType.FixedLength, "Fixed Length");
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
        /// The object-level IDataErrorInfo message is always null; per-property messages come only
        /// from the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Reflects the most recent indexer call. It stays false until the indexer has been
        /// evaluated at least once with LinePrefix failing.
        /// </summary>
        public bool IsError()
        {
            return error;
        }
        /// <summary>
        /// Only LinePrefix is checked, under its own name or "LineHeader". LinePrefix must not be
        /// null here, and CustomDelimiter must not be null while the custom delimiter is chosen.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string result = null;

                if (property == "LinePrefix" || property == "LineHeader")
                {
                    // Comma, tab and space are rejected whatever delimiter is chosen; the custom
                    // delimiter is checked only when it is a single character. For example, with
                    // custom delimiter "|", the prefix "A|" fails and "A;" passes, and with custom
                    // delimiter "||", "A|" passes.
                    if (
                      LinePrefix.Contains(",") ||
                      LinePrefix.Contains("\t") ||
                      LinePrefix.Contains(" ") ||
                      (IsCustom && CustomDelimiter.Length == 1 && LinePrefix.Contains(CustomDelimiter[0]))
                      )
                    {
                        result = "Line header cannot contain delimeter values";
                        // Sets the bit to record the failure; only a later passing check of this
                        // property clears it.
                        propertyError |= PropertyFields.LineHeader;
                    }
                    else
                    {
                        propertyError &= ~PropertyFields.LineHeader;
                    }
                }
                // The comparison uses the enum's underlying integer, so any set bit marks the
                // view-model as in error. This happens on every indexer call, including calls for
                // other property names.
                this.error = propertyError > 0;

                return result;
            }
        }

        /// <summary>
        /// Fails first on this view-model's own prefix error, then on the first field definition
        /// whose IsError is true. An empty FieldDefinitions list with no prefix error counts as
        /// valid.
        /// </summary>
        public bool IsValid()
        {
            if (IsError() == true)
            {
                return false;
            }
            else
            {
                foreach (var item in FieldDefinitions)
                {
                    if (item.IsError() == true)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Writes each buffered value back, replaces the model's field definitions with this list,
        /// and ends with the model's NotifyChanged.
        /// </summary>
        public virtual void Save()
        {
            // Save changed properties.
            if (importSettings.Name != Name)
            {
                importSettings.Name = Name;
            }
            if (importSettings.CustomDelimiter != CustomDelimiter)
            {
                importSettings.CustomDelimiter = CustomDelimiter;
            }
            // Set when the culture changed; it makes every field definition take the new culture
            // and save, even items with no changes of their own.
            bool cultureChanged = false;
            // A null local culture counts as different here, so it is written to the model as
            // null.
            if ((this.CultureInfo?.Name != this.importSettings.CultureInfo.Name))
            {
                cultureChanged = true;
                this.importSettings.CultureInfo = this.CultureInfo;
            }
            if (importSettings.HasLinePrefix != HasLinePrefix)
            {
                importSettings.HasLinePrefix = HasLinePrefix;
            }
            if (importSettings.LinePrefix != LinePrefix)
            {
                importSettings.LinePrefix = LinePrefix;
            }
            importSettings.HeaderRowCount = HeaderRowCount;

            // Always replace the field definitions since you can reorder and add and remove.
            this.importSettings.ClearFieldDefinitions();
            // Items are added back in the view-model's current order, so the model ends with
            // exactly this list, including reordered, added and removed entries.
            foreach (var item in this.FieldDefinitions)
            {
                if (item.HasChanges() | cultureChanged)
                {
                    // The item gets the model's culture before SaveChanges, so its saved state
                    // uses the culture written above.
                    item.FieldDefinition.CultureInfo = this.importSettings.CultureInfo;
                    item.SaveChanges();
                }
                this.importSettings.AddFieldDefinition(item.FieldDefinition);
            }

            this.listChanged = false;

            if (this.importSettings.Delimiter != this.selectedDelimiter)
            {
                this.importSettings.Delimiter = this.selectedDelimiter;
            }
            
            // Called after every write, including the rebuilt field list. If this raises the
            // model's Changed, OnModelChanged runs Revert and reloads this view-model from the
            // values just saved.
            importSettings.NotifyChanged();
        }

        /// <summary>
        /// Copies each model value back through the property setters, so bindings refresh. Field
        /// definitions are rebuilt from the model with new wrappers, which drops any unsaved item
        /// edits.
        /// </summary>
        public virtual void Revert()
        {
            if (this.importSettings.Delimiter != this.selectedDelimiter)
            {
                this.SelectedDelimiter = this.importSettings.Delimiter;
            }

            if (importSettings.Name != Name)
            {
                Name = importSettings.Name;
            }
            if (importSettings.CustomDelimiter != CustomDelimiter)
            {
                CustomDelimiter = importSettings.CustomDelimiter;
            }
            if (this.cultureInfo?.Name != this.importSettings.CultureInfo.Name)
            {
                // Uses the same name lookup as the constructor, falling back to the invariant
                // culture when no available culture matches.
                this.CultureInfo = this.AvailableCultures.FirstOrDefault(i => i.Name == this.importSettings.CultureInfo.Name) ?? CultureInfo.InvariantCulture;
            }
            if (importSettings.HasLinePrefix != HasLinePrefix)
            {
                HasLinePrefix = importSettings.HasLinePrefix;
            }
            if (importSettings.LinePrefix != LinePrefix)
            {
                LinePrefix = importSettings.LinePrefix;
            }
            HeaderRowCount = importSettings.HeaderRowCount;

            // Always replace the field definitions since you can reorder and add and remove.
            this.FieldDefinitions.Clear();
            foreach (var item in this.importSettings.FieldDefinitions)
            {
                this.FieldDefinitions.Add(FieldDefinitionViewModelFactory.Create(item));
            }

            // Cleared because the list now mirrors the model again.
            this.listChanged = false;
        }

        /// <summary>
        /// Returns true at the first buffered value that differs from the model. The order is:
        /// delimiter, custom delimiter, culture name, name, prefix flag, prefix, header row count,
        /// any item with changes, then listChanged. Both cultures are read without a null check, so
        /// neither may be null here.
        /// </summary>
        public virtual bool CanSave()
        {
            if (this.importSettings.Delimiter != this.selectedDelimiter)
            {
                return true;
            }
            if (this.importSettings.CustomDelimiter != this.CustomDelimiter)
            {
                return true;
            }
            if (this.importSettings.CultureInfo.Name != this.CultureInfo.Name)
            {
                return true;
            }
            if (importSettings.Name != Name)
            {
                return true;
            }
            if (importSettings.HasLinePrefix != HasLinePrefix)
            {
                return true;
            }
            if (importSettings.LinePrefix != LinePrefix)
            {
                return true;
            }
            if (importSettings.HeaderRowCount != HeaderRowCount)
            {
                return true;
            }

            foreach (var item in this.FieldDefinitions)
            {
                if (item.HasChanges())
                {
                    return true;
                }
            }
            if (this.listChanged == true)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Created on first access and cached in addCommand, so every binding shares one
        /// RelayCommand. CanAdd always allows it to run.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (this.addCommand == null)
                {
                    this.addCommand = new RelayCommand(param => this.Add(), param => this.CanAdd());
                }

                return this.addCommand;
            }
        }

        /// <summary>
        /// Adds a field definition at the end and selects it.
        /// </summary>
        private void Add()
        {
            // Add new field definition
            this.FieldDefinitions.Add(
                SelectedFieldDefinitionType == FieldDefinitionType.FixedLength
                ? FieldDefinitionViewModelFactory.Create(new FixedLengthFieldDefinition(FieldType.Unknown))
                : FieldDefinitionViewModelFactory.Create(new DelimitedFieldDefinition(FieldType.Unknown)));
            // Last() is the item just appended, because ObservableCollection.Add puts it at the
            // end.
            this.SelectedFieldDefinition = this.FieldDefinitions.Last();
            // Marks the list as changed so CanSave turns true even before the new item has any
            // edits.
            this.listChanged = true;
        }

        public bool CanAdd()
        {
            return true;
        }

        public ICommand RemoveCommand
        {
            get
            {
                if (this.removeCommand == null)
                {
                    // Enabled only while a field definition is selected, through CanRemove.
                    this.removeCommand = new RelayCommand(param => this.Remove(), param => this.CanRemove());
                }

                return this.removeCommand;
            }
        }

        /// <summary>
        /// Removes this instance.
        /// </summary>
        private void Remove()
        {
            this.FieldDefinitions.Remove(this.SelectedFieldDefinition);
            // Marks the list as changed, since a removal leaves no remaining item reporting
            // HasChanges.
            this.listChanged = true;
        }

        public bool CanRemove()
        {
            return this.SelectedFieldDefinition != null;
        }

        public ICommand MoveUpCommand
        {
            get
            {
                if (this.moveUpCommand == null)
                {
                    this.moveUpCommand = new RelayCommand(param => this.MoveUp(), param => this.CanMoveUp());
                }

                return this.moveUpCommand;
            }
        }

        /// <summary>
        /// Moves the selection one place toward the start and leaves index 0 where it is. For
        /// example, with three items and the second selected, Move(1, 0) makes it first.
        /// </summary>
        private void MoveUp()
        {
            if (this.SelectedFieldDefinition != null)
            {
                var index = this.FieldDefinitions.IndexOf(this.SelectedFieldDefinition);
                if (index > 0)
                {
                    this.FieldDefinitions.Move(index, index - 1);
                }
                this.listChanged = true;
            }
        }

        /// <summary>
        /// An item not in the list has index -1, so it counts as movable; MoveUp then does nothing,
        /// because -1 is not greater than 0.
        /// </summary>
        public bool CanMoveUp()
        {
            return this.SelectedFieldDefinition != null
            && this.FieldDefinitions.IndexOf(this.SelectedFieldDefinition) != 0;
        }

        public ICommand MoveDownCommand
        {
            get
            {
                if (this.moveDownCommand == null)
                {
                    this.moveDownCommand = new RelayCommand(param => this.MoveDown(), param => this.CanMoveDown());
                }

                return this.moveDownCommand;
            }
        }

        /// <summary>
        /// Moves the selection one place toward the end. With three items, index 0 becomes Move(0,
        /// 1), while index 2 is last and stays put.
        /// </summary>
        private void MoveDown()
        {
            if (this.SelectedFieldDefinition != null)
            {
                var index = this.FieldDefinitions.IndexOf(this.SelectedFieldDefinition);
                if (index < this.FieldDefinitions.Count() - 1)
                {
                    this.FieldDefinitions.Move(index, index + 1);
                }
                this.listChanged = true;
            }
        }

        /// <summary>
        /// Disabled with no selection or when the selection is last; an item missing from the list
        /// (index -1) counts as movable.
        /// </summary>
        public bool CanMoveDown()
        {
            return this.SelectedFieldDefinition != null
            && !(this.FieldDefinitions.IndexOf(this.SelectedFieldDefinition) == this.FieldDefinitions.Count() - 1);
        }

        /// <summary>
        /// Runs Save first, so the file gets the buffered edits rather than the model's older
        /// values.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            this.Save();
            this.importSettings.SaveToFile(fileName);
        }

        /// <summary>
        /// Loads into the model only. This view-model refreshes only if the model then raises
        /// Changed, which runs Revert through OnModelChanged.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            this.importSettings.LoadFromFile(fileName);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Any Changed from the model discards unsaved edits here by reloading through Revert.
        /// </summary>
        private void OnModelChanged(object sender, System.EventArgs e)
        {
            this.Revert();
        }

        /// <summary>
        /// Caches for the command properties, each filled on the first get.
        /// </summary>
        private RelayCommand addCommand;
        private RelayCommand removeCommand;
        private RelayCommand moveUpCommand;
        private RelayCommand moveDownCommand;
        #endregion
    }
}
