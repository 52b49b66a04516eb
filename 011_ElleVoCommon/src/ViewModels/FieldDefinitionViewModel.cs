/*
 * Buffers edits to a FieldDefinition. The constructor copies the name, type, unit, multiplier, tag
 * and sigma into fields. The UI edits these copies, and HasChanges, SaveChanges and RevertChanges
 * compare them with the model, write them back or restore them. Type, unit and multiplier are
 * linked: setting FieldType picks a default unit from that type's unit list, and changes to type
 * or unit rerun GetIsMultiplierValid, which also resets the multiplier to 1 when it does not
 * apply. The IDataErrorInfo indexer validates three properties and records failures in a flag set
 * that IsError reports.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;

namespace ElleVo.Common.ViewModels
{
    public abstract class FieldDefinitionViewModel : BindableObject, IDataErrorInfo
    {
        /// <summary>
        /// The model being edited. Subclasses cast it to their own definition type.
        /// </summary>
        protected readonly FieldDefinition fieldDefinition;

        protected FieldDefinitionDataType fieldType;
        private string multiplierString;
        private double multiplier;
        private double sigma;
        private bool isMultiplierValid;
        private string unitName;
        private string tag;

        /// <summary>
        /// Created once, then refilled on every read of UnitAbbreviations.
        /// </summary>
        private AddRangeObservableCollection<string> unitAbbreviations;

        public FieldDefinitionViewModel(FieldDefinition fieldDefinition)
        {
            this.fieldDefinition = fieldDefinition;
            unitAbbreviations = new AddRangeObservableCollection<string>();
            fieldType = new FieldDefinitionDataType() { Name = fieldDefinition.Name, FieldType = fieldDefinition.FieldType };
            unitName = fieldDefinition.UnitName;
            multiplier = fieldDefinition.Multiplier;
            // The text is seeded from the model's multiplier, formatted with the current culture.
            multiplierString = multiplier.ToString();
            tag = fieldDefinition.Tag;
            sigma = fieldDefinition.Sigma;
            // Assigned through the property so bindings are notified. For types with no
            // multiplier, this may also set the multiplier field to 1.
            IsMultiplierValid = GetIsMultiplierValid();
            // Bindings reread the unit list, and the getter rebuilds it from the current type and
            // unit.
            RaisePropertyChanged("UnitAbbreviations");
        }

        public FieldDefinition FieldDefinition { get { return fieldDefinition; } }
        public FieldDefinitionDataType FieldType
        {
            get
            {
                return fieldType;
            }

            set
            {
                if (this.fieldType != value)
                {
                    this.fieldType = value;
                    RaisePropertyChanged("FieldType");
                    RaisePropertyChanged("UnitAbbreviations");
                    // The UnitName setter ignores null, so if the new type has no units the
                    // previous unit name is kept.
                    UnitName = GetDefaultUnitName(this.fieldType);
                    IsMultiplierValid = GetIsMultiplierValid();
                }
            }
        }

        private string GetDefaultUnitName(FieldDefinitionDataType type)
        {
            // The type's default unit is used if it appears in the list. Otherwise the first entry
            // is used, or null when the list is empty.
            var defaultAbbrev = UnitAbbreviations.FirstOrDefault(s => s == FieldTypeHelpers.GetDefaultUnit(type.FieldType));
            if (defaultAbbrev == null)
            {
                defaultAbbrev = UnitAbbreviations.FirstOrDefault();
            }
            return defaultAbbrev;
        }

        protected bool GetIsMultiplierValid()
        {
            // The multiplier applies to any type outside the listed non-numeric set, and to Date
            // or DateTime only when the unit is "POSIX" or "GPS". For example, Date with "POSIX"
            // gives true, while Date with any other unit gives false. A null fieldType also gives
            // false.
            if (fieldType != null && (
                (fieldType.FieldType != ElleVo.Common.FieldType.Date &&
                fieldType.FieldType != ElleVo.Common.FieldType.DateTime &&
                fieldType.FieldType != ElleVo.Common.FieldType.Description &&
                fieldType.FieldType != ElleVo.Common.FieldType.Invalid &&
                fieldType.FieldType != ElleVo.Common.FieldType.Name &&
                fieldType.FieldType != ElleVo.Common.FieldType.Text &&
                fieldType.FieldType != ElleVo.Common.FieldType.Time &&
                fieldType.FieldType != ElleVo.Common.FieldType.Unknown &&
                fieldType.FieldType != ElleVo.Common.FieldType.Category) ||
                ((fieldType.FieldType == ElleVo.Common.FieldType.Date || fieldType.FieldType == ElleVo.Common.FieldType.DateTime) &&
                (unitName == "POSIX" || unitName == "GPS"))))
            {
                return true;
            }
            // Written to the field directly, so no Multiplier notification is raised here.
            multiplier = 1;
            return false;
        }

        public string MultiplierString
        {
            get
            {
                return multiplierString;
            }
            set
            {
                try
                {
                    // The text is stored and announced before parsing, so the box keeps what the
                    // user typed even when it is not a number.
                    multiplierString = value;
                    RaisePropertyChanged("MultiplierString");
                    Multiplier = double.Parse(value);
                }
                catch // invalid input
                {
                    // When the text does not parse, Multiplier falls back to 1 and the indexer
                    // reports the error for MultiplierString.
                    Multiplier = 1;
                }
            }
        }

        public double Multiplier
        {
            get
            {
                return multiplier;
            }
            set
            {
                multiplier = value;
                RaisePropertyChanged("Multiplier");
            }
        }


        public double Sigma
        {
            get
            {
                return sigma;
            }
            set
            {
                // The value passes through MathHelpers.Clamp with bounds 0.0 and 1000.0 before it
                // is stored.
                sigma = MathHelpers.Clamp(value, 0.0, 1000.0);
                RaisePropertyChanged("Sigma");
            }
        }

        public bool IsMultiplierValid
        {
            get
            {
                return isMultiplierValid;
            }
            set
            {
                this.isMultiplierValid = value;
                RaisePropertyChanged("IsMultiplierValid");
            }
        }

        public string UnitName
        {
            get
            {
                return this.unitName;
            }
            set
            {
                // Null and unchanged values return early without recomputing validity or
                // notifying.
                if (this.unitName == value || value == null)
                {
                    return;
                }
                this.unitName = value;
                // Validity is recomputed before the UnitName notification is raised.
                IsMultiplierValid = GetIsMultiplierValid();
                RaisePropertyChanged("UnitName");
            }
        }

        public string Tag
        {
            get
            {
                return tag;
            }

            set
            {
                tag = value;
                RaisePropertyChanged("Tag");
            }
        }

        public AddRangeObservableCollection<string> UnitAbbreviations
        {
            get
            {
                if (fieldType != null)
                {
                    // The list depends on both the field type and the current unit name, so it is
                    // refilled on each read.
                    unitAbbreviations.Reset(FieldTypeHelpers.GetUnitAbreviations(fieldType.FieldType, unitName));
                }
                else
                {
                    // With no field type set, the list is empty.
                    unitAbbreviations.Clear();
                }
                return unitAbbreviations;
            }
        }

        /// <summary>
        /// Returns true at the first property that differs from the model. Doubles are compared
        /// exactly.
        /// </summary>
        public virtual bool HasChanges()
        {

            //Check the ViewModel properties against the model

            if (this.FieldType.FieldType != this.fieldDefinition.FieldType)
            {
                return true;
            }

            if (this.FieldType.Name != this.fieldDefinition.Name)
            {
                return true;
            }

            if (this.UnitName != this.fieldDefinition.UnitName)
            {
                return true;
            }

            if (this.fieldDefinition.Multiplier != this.Multiplier)
            {
                return true;
            }

            if (this.fieldDefinition.Sigma != this.Sigma)
            {
                return true;
            }

            if (this.fieldDefinition.Tag != this.Tag)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Save changes from the ViewModel to the model.
        /// </summary>
        public virtual void SaveChanges()
        {
            if (this.fieldDefinition.Name != this.FieldType.Name)
            {
                this.fieldDefinition.Name = this.FieldType.Name;
            }

            if (this.fieldDefinition.FieldType != this.FieldType.FieldType)
            {
                this.fieldDefinition.FieldType = this.FieldType.FieldType;
            }
            if (this.fieldDefinition.Multiplier != this.Multiplier)
            {
                this.fieldDefinition.Multiplier = this.Multiplier;
            }
            if (this.UnitName != this.fieldDefinition.UnitName)
            {
                this.fieldDefinition.UnitName = this.UnitName;
            }
            if (this.Sigma != this.fieldDefinition.Sigma)
            {
                this.fieldDefinition.Sigma = this.Sigma;
            }
            if (this.fieldDefinition.Tag != this.Tag)
            {
                this.fieldDefinition.Tag = this.Tag;
            }
            // UpdateField is called on every save, even when no property was written.
            this.fieldDefinition.UpdateField();
        }

        /// <summary>
        /// Revert changes made to the ViewModel back to what the model has.
        /// </summary>
        public virtual void RevertChanges()
        {
            // A new instance goes through the FieldType setter. When the setter sees a different
            // value, it picks a default unit and rechecks the multiplier, and the UnitName step
            // below then restores the model's unit.
            this.FieldType = new FieldDefinitionDataType() { Name = this.fieldDefinition.Name, FieldType = this.fieldDefinition.FieldType };
            if (this.fieldDefinition.Multiplier != this.Multiplier)
            {
                this.Multiplier = this.fieldDefinition.Multiplier;
                // The Multiplier setter does not update the text, so the text and its notification
                // are refreshed here.
                multiplierString = multiplier.ToString();
                RaisePropertyChanged("MultiplierString");
            }
            if (this.Sigma != this.fieldDefinition.Sigma)
            {
                this.Sigma = this.fieldDefinition.Sigma;
            }
            if (this.UnitName != this.fieldDefinition.UnitName)
            {
                this.UnitName = this.fieldDefinition.UnitName;
                IsMultiplierValid = GetIsMultiplierValid();
                RaisePropertyChanged("MultiplierString");
            }
            if (this.fieldDefinition.Tag != this.Tag)
            {
                this.Tag = this.fieldDefinition.Tag;
            }
        }

        #region IDataErrorInfo

        public string Error
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Holds the result of the most recent indexer call: true while any validated property is
        /// failing.
        /// </summary>
        private bool error;

        public bool IsError()
        {
            return error;
        }

        /// <summary>
        /// One bit per validated property, so a passing check on one property does not clear
        /// another's failure.
        /// </summary>
        [Flags]
        private enum PropertyFields
        {
            MultiplierString = 1,
            Tag = 2,
            Sigma = 4
        }

        private PropertyFields propertyError = 0;

        /// <summary>
        /// Each named property is validated on request. Unknown names return null and leave the
        /// flags unchanged, though error is still recomputed.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string result = null;

                switch (property)
                {
                    case "MultiplierString":
                        double mult;
                        // Uses the same current-culture parsing as the MultiplierString setter.
                        if (!double.TryParse(this.MultiplierString, out mult))
                        {
                            result = "Multiplier must be a numeric value";
                            propertyError |= PropertyFields.MultiplierString;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.MultiplierString;
                        }
                        break;
                    case "Tag":
                        // Any character that is not a letter or digit fails the check. An empty
                        // tag passes.
                        if (this.Tag.Where(s => !char.IsLetterOrDigit(s)).Count() > 0)
                        {
                            result = "Tag can only contain letters and numbers";
                            propertyError |= PropertyFields.Tag;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Tag;
                        }
                        break;
                    case "Sigma":
                        if (this.Sigma < 0)
                        {
                            result = "Sigma must have a positive value";
                            propertyError |= PropertyFields.Sigma;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.Sigma;
                        }
                        break;
                }

                // True while at least one flag bit is set.
                error = (int)propertyError > 0;

                return result;
            }
        }

        #endregion
    }
}
