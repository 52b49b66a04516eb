/*
 * Edit screen for a generic calculation whose output is produced by up to three script equations
 * over named data sources. The constructor wraps the calculation's data monitor in a nested edit
 * view model and then loads a working copy of the calculation's config. Property edits go into
 * that copy (localConfig), while modelConfig keeps the last loaded state for change detection.
 * Choosing an output observation type derives the unit type, the selectable units and how many
 * equation boxes are shown, one per output property name. The IDataErrorInfo indexer records
 * failures in a bit set that IsValid and HasChanges read; SaveChanges pushes the copy back with
 * SetConfig and reloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ObservationHelpers = ElleVo.NavViewCore.Observations.ObservationHelpers;

namespace ElleVo.Calculations.ViewModels
{
    internal class GenericCalculationViewModel : SaveableScreen, IDataErrorInfo
    {
        private readonly GenericCalculation calc;
        /// <summary>
        /// Config as last read from the calculation. HasChanges compares against it, and
        /// UpdateFromModel rebuilds it after every save or revert.
        /// </summary>
        private GenericCalcConfig modelConfig;
        /// <summary>
        /// Working copy that the bound properties write into; it is handed to the calculation only
        /// in SaveChanges.
        /// </summary>
        private GenericCalcConfig localConfig;
        /// <summary>
        /// The equation texts, labels and visibility flags are held in fields rather than in
        /// localConfig. GetEquations gathers the texts back into a list when comparing or saving.
        /// </summary>
        private string equation1Label;
        private bool displayEquation2;
        private string equation2;
        private string equation2Label;
        private bool displayEquation3;
        private string equation3;
        private string equation3Label;
        private string equation;

        public GenericCalculationViewModel(GenericCalculation calculation, DialogButtons buttons = DialogButtons.OK | DialogButtons.Cancel)
            : base(buttons)
        {
            DisplayName = "Generic Calculation";
            calc = calculation;
            // The nested data monitor editor always gets its own OK/Cancel/Apply set, whatever
            // buttons this screen received. UtcTime is excluded from the selectable variables,
            // names are fully qualified and the name column is headed "Variable Name".
            DataMonitorViewModel = new EditDataMonitorViewModel(calc.DataMonitor, DialogButtons.OK | DialogButtons.Cancel | DialogButtons.Apply)
            {
                ShowFormat = false,
                NamingOption = NamingOption.FullyQualified,
                ExcludedPropertyNames = new List<string> { "UtcTime" },
                NameColumnName = "Variable Name"
            };
            Units = new AddRangeObservableCollection<Unit>();
            // Starts with no failure bits; bits are set only when something asks the indexer for a
            // property's error.
            propertyError = PropertyFields.None;
            // Must come after DataMonitorViewModel and Units are created, because UpdateFromModel
            // reverts the monitor editor and resets the unit list.
            UpdateFromModel();
        }

        /// <summary>
        /// Short name to identify this calculation
        /// </summary>
        public string Name
        {
            // Reads and writes localConfig directly. Unlike the equation label setters below, it
            // has no equality guard, so every assignment raises a notification.
            get => localConfig.Name;
            set
            {
                localConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }


        public string Equation1Label
        {
            get => equation1Label;
            set
            {
                // An unchanged value returns early so no redundant notification fires; the other
                // label and display setters use the same guard.
                if (value == equation1Label)
                    return;
                equation1Label = value;
                NotifyOfPropertyChange(nameof(Equation1Label));
            }
        }

        public bool DisplayEquation2
        {
            get => displayEquation2;
            set
            {
                if (value == displayEquation2)
                    return;
                displayEquation2 = value;
                NotifyOfPropertyChange(nameof(DisplayEquation2));
            }
        }

        public string Equation2
        {
            get => equation2;
            set
            {
                if (value == equation2)
                    return;
                equation2 = value;
                NotifyOfPropertyChange(nameof(Equation2));
            }
        }

        public string Equation2Label
        {
            get => equation2Label;
            set
            {
                if (value == equation2Label)
                    return;
                equation2Label = value;
                NotifyOfPropertyChange(nameof(Equation2Label));
            }
        }

        public bool DisplayEquation3
        {
            get => displayEquation3;
            set
            {
                if (value == displayEquation3)
                    return;
                displayEquation3 = value;
                NotifyOfPropertyChange(nameof(DisplayEquation3));
            }
        }

        public string Equation3
        {
            get => equation3;
            set
            {
                if (value == equation3)
                    return;
                equation3 = value;
                NotifyOfPropertyChange(nameof(Equation3));
            }
        }

        public string Equation3Label
        {
            get => equation3Label;
            set
            {
                if (value == equation3Label)
                    return;
                equation3Label = value;
                NotifyOfPropertyChange(nameof(Equation3Label));
            }
        }

        /// <summary>
        /// Equation Text
        /// </summary>
        public string Equation
        {
            get => equation;
            set
            {
                // No equality guard: every assignment raises a notification, even when the text is
                // unchanged.
                equation = value;
                NotifyOfPropertyChange(nameof(Equation));

            }
        }
       
        public EditDataMonitorViewModel DataMonitorViewModel { get; set; }

        public IEnumerable<string> SourceNames
        {
            get
            {
                // Yields the display name of each source lazily. The names are re-read on every
                // enumeration, so each equation check sees DataMonitorViewModel.Sources as it is
                // at that moment.
                foreach (var observationSource in DataMonitorViewModel.Sources)
                {
                    yield return observationSource.DisplayName;
                }
            }
        }

        public IEnumerable<Tuple<Type, string>> AvailableOutputObservationTypes
        {
            get
            {
                // Types returned by the observation helper for the primary property attribute come
                // first, each paired with the text of its DisplayName attribute. A fixed list of
                // further types with hard-coded labels is appended after them.
                foreach (Type type in ObservationHelpers.GetObservationTypes(
                    typeof(ObservationPrimaryPropertyTypeAttribute)))
                {
                    yield return Tuple.Create(type,
                        type.GetAttributeValue<System.ComponentModel.DisplayNameAttribute,
                            string>(s => s.DisplayName));
                }

                yield return Tuple.Create(typeof(LinearVelocityObservation), "Linear Velocity");
                yield return Tuple.Create(typeof(LinearAccelerationObservation), "Linear Acceleration");
                yield return Tuple.Create(typeof(AngularAccelerationObservation), "Angular Acceleration");
                yield return Tuple.Create(typeof(AngularVelocityObservation), "Angular Velocity");
                yield return Tuple.Create(typeof(PitchRollObservation), "Pitch/Roll");
                yield return Tuple.Create(typeof(SurgeSwayObservation), "Surge/Sway");
                yield return Tuple.Create(typeof(VelocityHorizontalObservation), "Velocity Horizontal");
                yield return Tuple.Create(typeof(UsblObservation), "USBL");
                yield return Tuple.Create(typeof(Geographic2DObservation), "Gepgraphic2D");
            }
        }

        public Type OutputObservationType
        {
            get => localConfig.DataPublisherConfig.ObservationType;
            set
            {
                // A null type is stored, but it leaves the unit type, the units and the equation
                // labels as they were. A non-null type derives the output property type, which
                // resets the units and picks the display unit, and then the equation labels.
                localConfig.DataPublisherConfig.ObservationType = value;
                if (localConfig.DataPublisherConfig.ObservationType != null)
                {
                    OutputPropertyType = ObservationHelpers.GetOutputPropertyType(localConfig.DataPublisherConfig.ObservationType);
                    UpdatePropertyLabels();
                }
                NotifyOfPropertyChange(nameof(OutputObservationType));
            }
        }

        private void UpdatePropertyLabels()
        {
            // With no output type, an empty list is passed. FirstOrDefault then makes
            // Equation1Label null, and the second and third equations stay hidden.
            if (localConfig.DataPublisherConfig.ObservationType == null)
            {
                UpdatePropertyLabels(new List<string>());
                return;
            }

            UpdatePropertyLabels(
                ObservationHelpers.GetOutputPropertyNames(localConfig.DataPublisherConfig.ObservationType).ToList());
        }

        private void UpdatePropertyLabels(IList<string> propertyLabels)
        {
            // Labels and flags are first cleared and then re-enabled by count. For example, two
            // property names give Equation1Label and Equation2Label the first and second names,
            // show Equation2 and keep Equation3 hidden. Names beyond the third are ignored.
            Equation1Label = propertyLabels.FirstOrDefault();
            Equation2Label = string.Empty;
            DisplayEquation2 = false;
            Equation3Label = string.Empty;
            DisplayEquation3 = false;
            if (propertyLabels.Count > 1)
            {
                Equation2Label = propertyLabels[1];
                DisplayEquation2 = true;
            }
            if (propertyLabels.Count > 2)
            {
                Equation3Label = propertyLabels[2];
                DisplayEquation3 = true;
            }
        }

        public Type OutputPropertyType
        {
            get => localConfig.DataPublisherConfig.UnitType;
            set
            {
                // This setter raises no notification of its own; the Unit setter notifies when the
                // type yields a display unit.
                localConfig.DataPublisherConfig.UnitType = value;
                if (localConfig.DataPublisherConfig.UnitType != null)
                {
                    // The unit choices are replaced with those valid for this type, and the type's
                    // display unit becomes the selected one.
                    Units.Reset(UnitConverter.GetUnits(localConfig.DataPublisherConfig.UnitType));
                    Unit = UnitConverter.GetDisplayUnit(localConfig.DataPublisherConfig.UnitType);
                }
                else
                {
                    // A null type empties the choices. The Unit setter ignores null, so the
                    // previously stored unit stays in localConfig.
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
                // Null is ignored, so a chosen unit can be replaced through this property but
                // never cleared.
                if (value == null) return;
                localConfig.DataPublisherConfig.Unit = value;
                NotifyOfPropertyChange(nameof(Unit));
            }
        }

        void UpdateFromModel()
        {
            // Get Model Config
            modelConfig = calc.GetConfig();

            // The nested editor is reverted as well, so a save or revert on this screen also
            // discards unsaved edits in the data monitor editor.
            DataMonitorViewModel.RevertChanges();

            // Builds the working copy from the model config's parts; the property setters then
            // write into this object.
            localConfig = new GenericCalcConfig(modelConfig.DataMonitorConfig, modelConfig.Name, modelConfig.Equations, modelConfig.DataPublisherConfig);

            // Fills the unit choices directly instead of going through OutputPropertyType, so the
            // stored unit is kept rather than replaced by the type's display unit.
            Units.Reset(UnitConverter.GetUnits(localConfig.DataPublisherConfig.UnitType));

            // Equation visibility comes from the output type's property names, not from how many
            // equations are stored.
            UpdatePropertyLabels();
            SetEquations(localConfig);
            // Refresh raises change notification for every property, so the view re-reads all the
            // reloaded values.
            Refresh();
        }

        private List<string> GetEquations()
        {
            // The first equation is always included; the second and third are added only while
            // they are visible. For example, an output type with two property names yields
            // [Equation, Equation2], and any text left in Equation3 is dropped.
            var retVal = new List<string> { Equation };
            if (DisplayEquation2)
            {
                retVal.Add(Equation2);
            }
            if (DisplayEquation3)
            {
                retVal.Add(Equation3);
            }
            return retVal;
        }

        private void SetEquations(GenericCalcConfig config)
        {
            // An empty stored list makes Equation null. Equation2 and Equation3 are assigned only
            // when the list is long enough; otherwise they keep their current text.
            Equation = config.Equations.FirstOrDefault();
            if (config.Equations.Count > 1)
            {
                Equation2 = config.Equations[1];
            }
            if (config.Equations.Count > 2)
            {
                Equation3 = config.Equations[2];
            }
        }

        public override bool IsValid()
        {
            // The error flag is refreshed only when the indexer is queried, so validity reflects
            // the most recent checks made through it.
            return DataMonitorViewModel.IsValid() && !IsError();
        }

        public override bool HasChanges()
        {
            // An invalid form never reports changes. Equations are compared on their own because
            // they reach localConfig only in SaveChanges; the final Equals covers the rest of the
            // working copy.
            if (!IsValid()) return false;
            if (DataMonitorViewModel.HasChanges()) return true;
            if (!modelConfig.Equations.SequenceEqual(GetEquations())) return true;
            return !localConfig.Equals(modelConfig);
        }

        public override void SaveChanges()
        {
            // The nested editor is saved first so that its LocalConfig holds the accepted monitor
            // settings before they are copied in.
            if (DataMonitorViewModel.HasChanges())
            {
                DataMonitorViewModel.SaveChanges();
            }
            localConfig.DataMonitorConfig = DataMonitorViewModel.LocalConfig;
            // Only the visible equations are stored; see GetEquations.
            localConfig.Equations = GetEquations();
            calc.SetConfig(localConfig);

            // Reloading makes the calculation's new config the baseline that HasChanges compares
            // against.
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// No whole-object error is reported; all messages come from the per-property indexer.
        /// </summary>
        public string Error => null;

        public bool IsError() => error;

        public virtual string this[string property]
        {
            get
            {
                string result = null;

                // Each case returns a message on failure and also sets or clears its own bit in
                // propertyError, so the error flag reflects every property checked so far. Any
                // other name returns null and only recomputes the flag.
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
                    case "Equation":
                        // The text is checked as a script against the current source names; on
                        // failure, the checker's message follows the prefix.
                        var status = EquationToValue.CheckScript(SourceNames, Equation);
                        if (!status.Status)
                        {
                            result = "Error in equation: " + status.Message;
                            propertyError |= PropertyFields.Equation;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Equation;
                        }
                        break;
                    case "Equation2":
                        // A null second equation counts as unused and passes; an empty string is
                        // still sent to the checker.
                        if (Equation2 == null)
                        {
                            status = new StatusMessage(true, "Equation2 not used");
                        }
                        else
                        {
                            status = EquationToValue.CheckScript(SourceNames, Equation2);
                        }
                        if (!status.Status)
                        {
                            result = "Error in equation: " + status.Message;
                            propertyError |= PropertyFields.Equation2;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Equation2;
                        }
                        break;
                    case "Equation3":
                        // Same rule as Equation2: null passes as unused, any other text is checked
                        // as a script.
                        if (Equation3 == null)
                        {
                            status = new StatusMessage(true, "Equation3 not used");
                        }
                        else
                        {
                            status = EquationToValue.CheckScript(SourceNames, Equation3);
                        }
                        if (!status.Status)
                        {
                            result = "Error in equation: " + status.Message;
                            propertyError |= PropertyFields.Equation3;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Equation3;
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

                // Any set bit marks the screen as in error. For example, Name (0x1) plus Unit
                // (0x8) gives 9, which is greater than 0.
                error = (int)propertyError > 0;
                return result;
            }
        }

        #endregion IDataErrorInfo Members

        #region Error Reporting

        /// <summary>
        /// Each validated property has its own bit, so each can be set with |= and cleared with
        /// &amp;= ~ without touching the others.
        /// </summary>
        [Flags]
        protected enum PropertyFields
        {
            None = 0,
            Name = 0x1,
            Equation = 0x2,
            OutputObservationType = 0x4,
            Unit = 0x8,
            Equation2 = 0x10,
            Equation3 = 0x20,
        }

        /// <summary>
        /// Bits of the properties that failed their last check; error caches whether any bit is
        /// set.
        /// </summary>
        protected PropertyFields propertyError;
        protected bool error;

        #endregion Error Reporting
    }
}
