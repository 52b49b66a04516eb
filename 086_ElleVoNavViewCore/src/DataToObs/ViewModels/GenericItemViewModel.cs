/*
 * Row view model for one generic item config, writing name, field type and unit straight into the
 * config. The offered unit abbreviations follow the selected field data type. Choosing a type
 * stores its field type in the config, refills the abbreviations and then picks a default unit
 * from among them.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.DataToObs.Models;

namespace ElleVo.NavViewCore.DataToObs.ViewModels
{
    public class GenericItemViewModel : BindableObject
    {
        /// <summary>
        /// The selected entry from FieldDefinitionDataTypes; null when the config's field type
        /// matches none of them.
        /// </summary>
        private FieldDefinitionDataType fieldDefinitionDataType;

        public GenericItemViewModel(GenericItemConfig config, BindableCollection<FieldDefinitionDataType> fieldDefinitionDataTypes)
        {
            Config = config;
            FieldDefinitionDataTypes = fieldDefinitionDataTypes;
            UnitAbbreviations = new BindableCollection<string>();

            // With no matching entry, the abbreviation list stays empty.
            fieldDefinitionDataType = FieldDefinitionDataTypes.FirstOrDefault(i => i.FieldType == Config.FieldType);
            if (fieldDefinitionDataType != null)
            {
                UnitAbbreviations.AddRange(FieldTypeHelpers.GetUnitAbreviations(fieldDefinitionDataType.FieldType));
            }

            // Applied only when the stored unit is among the offered abbreviations; otherwise the
            // config keeps its value until a new one is set.
            var storedUnitName = UnitAbbreviations.FirstOrDefault(i => i == Config.UnitName);
            if (storedUnitName != null) UnitName = storedUnitName;
        }

        public GenericItemConfig Config { get; }

        public string Name
        {
            get => Config.Name;
            set
            {
                Config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public BindableCollection<FieldDefinitionDataType> FieldDefinitionDataTypes { get; }

        public FieldDefinitionDataType FieldDefinitionDataType
        {
            get => fieldDefinitionDataType;
            set
            {
                if (fieldDefinitionDataType == value)
                {
                    return;
                }

                fieldDefinitionDataType = value;
                // Clearing the selection stores FieldType.String and loads that type's units.
                Config.FieldType = fieldDefinitionDataType?.FieldType ?? FieldType.String;
                UnitAbbreviations.Clear();
                UnitAbbreviations.AddRange(FieldTypeHelpers.GetUnitAbreviations(Config.FieldType));

                NotifyOfPropertyChange(nameof(FieldDefinitionDataType));
                // Runs after the abbreviations are refilled, so the default is always chosen from
                // the new list.
                SetDefaultUnitName();
            }
        }

        public string UnitName
        {
            get => Config.UnitName;
            set
            {
                // Equal values return early, so no redundant notification is raised.
                if (Config.UnitName == value) return;

                Config.UnitName = value;
                NotifyOfPropertyChange(nameof(UnitName));
            }
        }

        public BindableCollection<string> UnitAbbreviations { get; }

        private void SetDefaultUnitName()
        {
            // Prefers the abbreviation that equals the field type's default unit, ignoring case,
            // and keeps the list's own spelling. Otherwise it takes the first listed abbreviation,
            // or null when the list is empty.
            var result = UnitAbbreviations.FirstOrDefault(
                             s => string.Equals(
                                 s, FieldTypeHelpers.GetDefaultUnit(Config.FieldType),
                                 StringComparison.InvariantCultureIgnoreCase))
                         ?? UnitAbbreviations.FirstOrDefault();


            UnitName = result;
        }

        public string Description => Config.Description;
    }
}
