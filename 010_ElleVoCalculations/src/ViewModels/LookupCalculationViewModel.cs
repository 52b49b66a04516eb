/*
 * Edit screen for a lookup calculation, which maps one monitored input through a key/value table
 * in the selected lookup mode; the table can be imported from a CSV file. A nested data monitor
 * editor handles the input. The property setters write into a working copy of the config, and
 * modelConfig keeps the loaded state for HasChanges. Choosing an output observation type derives
 * its primary property type, and from that the unit choices and the display unit. SaveChanges
 * commits the monitor editor, pushes the copy to the calculation with SetConfig and reloads; the
 * indexer validates the name, the output type and the unit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Extensions;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ObservationHelpers = ElleVo.NavViewCore.Observations.ObservationHelpers;

namespace ElleVo.Calculations.ViewModels
{
    internal class LookupCalculationViewModel : SaveableScreen, IDataErrorInfo
    {
        private readonly LookupCalculation calc;
        /// <summary>
        /// Config as last read from the calculation; the baseline for HasChanges, rebuilt on every
        /// save or revert.
        /// </summary>
        private LookupCalcConfig modelConfig;
        /// <summary>
        /// Working copy edited by the bound properties and passed to SetConfig on save.
        /// </summary>
        private LookupCalcConfig localConfig;
        /// <summary>
        /// Created on the first read of ImportCommand and reused afterwards.
        /// </summary>
        private RelayCommand importCommand;

        public LookupCalculationViewModel(LookupCalculation calculation,
            DialogButtons buttons = DialogButtons.OK | DialogButtons.Cancel)
            : base(buttons)
        {
            DisplayName = "Lookup Calculation";
            calc = calculation;
            // MaxItems = 1 limits the lookup to a single input variable. Time and age fields are
            // excluded from the choices, and the name column is hidden.
            DataMonitorViewModel = new EditDataMonitorViewModel(calc.DataMonitor, DialogButtons.OK | DialogButtons.Cancel | DialogButtons.Apply)
            {
                ShowFormat = false,
                ShowNameColumn = false,
                MaxItems = 1,
                NamingOption = NamingOption.FullyQualified,
                ExcludedPropertyNames = new List<string> { "UtcTime", "SystemTime","Age" },
                NameColumnName = "Variable Name"
            };
            Units = new AddRangeObservableCollection<Unit>();
            UpdateFromModel();
        }

        /// <summary>
        /// Short name to identify this calculation
        /// </summary>
        public string Name
        {
            get => localConfig.Name;
            set
            {
                // No equality guard, so every assignment raises a notification.
                localConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public LookupMode Mode
        {
            get => localConfig.Mode;
            set
            {
                localConfig.Mode = value;
                NotifyOfPropertyChange(() => Mode);
            }
        }

        /// <summary>
        /// Offers exactly these three modes, in this order.
        /// </summary>
        public IEnumerable<LookupMode> AvailableModes
        {
            get
            {
                yield return LookupMode.Nearest;
                yield return LookupMode.AtLeast;
                yield return LookupMode.Interpolate;
            }
        }

        public string LookupModeToolTip
        {
            get
            {
                return
                    "Nearest - the value corresponding to the nearest key will be returned\n" +                    "AtLeast - the value corresponding to the nearest key which is less than the input will be returned\n" +                    "Interpolate - the two nearest keys will be found, and the result will be interpolated between those values";
            }
        }

        public System.Collections.Specialized.OrderedDictionary LookupTable
        {
            get => localConfig.LookupTable;
            set
            {
                // Replaces the whole table. Import assigns through this property so that the view
                // is notified.
                localConfig.LookupTable = value;
                NotifyOfPropertyChange(() => LookupTable);
            }
        }

        public EditDataMonitorViewModel DataMonitorViewModel { get; set; }

        /// <summary>
        /// Display names of the monitor editor's sources, re-evaluated on each enumeration.
        /// </summary>
        public IEnumerable<string> SourceNames => from observationSource in DataMonitorViewModel.Sources select observationSource.DisplayName;

        public IEnumerable<Tuple<Type, string>> AvailableOutputObservationTypes
        {
            get
            {
                // Only types carrying the primary property attribute are offered, each with the
                // text of its DisplayName attribute; no extra types are appended.
                foreach (var type in ObservationHelpers.GetObservationTypes(
                    typeof(ObservationPrimaryPropertyTypeAttribute)))
                {
                    yield return Tuple.Create(type,
                        type.GetAttributeValue<System.ComponentModel.DisplayNameAttribute,
                            string>(s => s.DisplayName));
                }
            }
        }

        public Type OutputObservationType
        {
            get => localConfig.DataPublisherConfig.ObservationType;
            set
            {
                localConfig.DataPublisherConfig.ObservationType = value;
                if (localConfig.DataPublisherConfig.ObservationType != null)
                {
                    // The observation's primary property type becomes the unit type. A null
                    // observation type is stored but leaves the unit type and the units unchanged.
                    OutputPropertyType = ObservationHelpers.GetPrimaryPropertyType(localConfig.DataPublisherConfig.ObservationType);
                }
                NotifyOfPropertyChange(nameof(OutputObservationType));
            }
        }

        public Type OutputPropertyType
        {
            get => localConfig.DataPublisherConfig.UnitType;
            set
            {
                localConfig.DataPublisherConfig.UnitType = value;
                if (localConfig.DataPublisherConfig.UnitType != null)
                {
                    // Replaces the unit choices for this type and selects the type's display unit.
                    Units.Reset(UnitConverter.GetUnits(localConfig.DataPublisherConfig.UnitType));
                    Unit = UnitConverter.GetDisplayUnit(localConfig.DataPublisherConfig.UnitType);
                }
                else
                {
                    // A null unit type empties the choices. Unit ignores null, so the stored unit
                    // remains.
                    Units.Clear();
                    Unit = null;
                }
            }
        }

        public AddRangeObservableCollection<Unit> Units { get; }

        public Unit Unit
        {
            get => localConfig.DataPublisherConfig.Unit;
            set
            {
                // Null is ignored, so a chosen unit can be replaced but not cleared through this
                // property.
                if (value == null) return;
                localConfig.DataPublisherConfig.Unit = value;
                NotifyOfPropertyChange(nameof(Unit));
            }
        }

        public ICommand ImportCommand
        {
            // Created lazily and cached; CanImport always returns true, so the command is always
            // enabled.
            get { return importCommand ?? (importCommand = new RelayCommand(param => Import(), param => CanImport())); }
        }

        private void Import()
        {
            try
            {
                // The dialog opens CSV files only and starts with an empty initial path.
                string filename = FileHelpers.GetOpenFileName("Comma Separated Values File (*.csv)|*.csv", "Open File",
                    "");
                // A blank or whitespace file name leaves the current table as it was.
                if (!string.IsNullOrWhiteSpace(filename))
                {
                    // The imported table replaces the current one as a whole; nothing is merged.
                    LookupTable = LookupTableImporter.Import(filename);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog or the importer is shown in a message box, and the
                // table keeps its previous value.
                MessageBox.Show("Error importing file: " + ex.Message);
            }
        }

        public bool CanImport()
        {
            return true;
        }

        void UpdateFromModel()
        {
            // Get Model Config
            modelConfig = calc.GetConfig();

            // Reverting the nested editor here also discards its unsaved edits on every save or
            // revert.
            DataMonitorViewModel.RevertChanges();

            localConfig = new LookupCalcConfig(modelConfig.DataMonitorConfig, modelConfig.Name,
                modelConfig.LookupTable, modelConfig.Mode, modelConfig.DataPublisherConfig);

            // Units are filled without setting Unit, so the stored unit survives the reload.
            Units.Reset(UnitConverter.GetUnits(localConfig.DataPublisherConfig.UnitType));
            // Raises notification for all properties so the view re-reads the reloaded config.
            Refresh();
        }

        public override bool IsValid()
        {
            // The error flag changes only when the indexer is queried, so this reflects the latest
            // checks made through it.
            return DataMonitorViewModel.IsValid() && !IsError();
        }

        public override bool HasChanges()
        {
            // An invalid form never reports changes.
            if (!IsValid()) return false;
            if (DataMonitorViewModel.HasChanges()) return true;
            // The output type, unit type and unit are each compared with != against modelConfig's
            // publisher settings before the general Equals check.
            if (OutputObservationType != modelConfig.DataPublisherConfig.ObservationType) return true;
            if (OutputPropertyType != modelConfig.DataPublisherConfig.UnitType) return true;
            if (Unit != modelConfig.DataPublisherConfig.Unit) return true;
            return !localConfig.Equals(modelConfig);
        }

        public override void SaveChanges()
        {
            if (DataMonitorViewModel.HasChanges())
            {
                DataMonitorViewModel.SaveChanges();
            }
            localConfig.DataMonitorConfig = DataMonitorViewModel.LocalConfig;
            // Only the monitor config is copied in. The table, mode and publisher settings were
            // already written to localConfig by their setters.
            calc.SetConfig(localConfig);

            // Reloading resets the HasChanges baseline to the calculation's new config.
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// No whole-object error; messages come only from the indexer.
        /// </summary>
        public string Error => null;

        public bool IsError()
        {
            return error;
        }

        public virtual string this[string property]
        {
            get
            {
                string result = null;

                // Each case returns a message on failure and sets or clears its bit in
                // propertyError. Any other property name returns null and only recomputes the
                // flag.
                switch (property)
                {
                    case "Name":
                        // The calculation name itself is checked here, not the window title.
                        if (string.IsNullOrEmpty(Name))
                        {
                            result = "Please specify a name";
                            propertyError |= PropertyFields.Name;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Name;
                        }
                        break;
                    case "OutputObservationType":
                        if (OutputObservationType == null)
                        {
                            result = "Please specify an output type";
                            propertyError |= PropertyFields.OutputObservationType;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.OutputObservationType;
                        }
                        break;
                    case "Unit":
                        if (Unit == null)
                        {
                            result = "Please specify a unit";
                            propertyError |= PropertyFields.Unit;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Unit;
                        }
                        break;
                }

                // Any set bit makes IsError true; for example, a missing unit alone gives 0x4,
                // which is greater than 0.
                error = (int)propertyError > 0;
                return result;
            }
        }
        #endregion IDataErrorInfo Members

        #region Error Reporting

        [Flags]
        protected enum PropertyFields
        {
            Name = 0x1,
            Equation = 0x2,
            OutputObservationType = 0x3,
            Unit = 0x4
        }

        /// <summary>
        /// Failure bits from the indexer; error caches whether any of them is set.
        /// </summary>
        protected PropertyFields propertyError;
        protected bool error;

        #endregion Error Reporting
    }
}
