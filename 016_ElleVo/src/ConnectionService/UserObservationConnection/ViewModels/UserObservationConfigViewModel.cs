/*
 * Editable row for a single UserObservationConfig. Each setter writes straight into the wrapped
 * config and raises change notification only when the value differs. Choosing an observation type
 * refreshes OutputPropertyType, which refills Units, and then picks the display unit for that
 * type. Clearing the property type empties both Units and Unit.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.UserObservationConnection.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.UserObservationConnection.ViewModels
{
    internal class UserObservationConfigViewModel : PropertyChangedBase
    {
        private Type outputPropertyType;

        public UserObservationConfigViewModel(UserObservationConfig config)
        {
            Config = config;

            Units = new BindableCollection<Unit>();

            // Each entry pairs a type with its display name for the type picker.
            ObservationTypes = new BindableCollection<Tuple<Type, string>>(
                UserObservationConfig.ObservationTypes.Select(i => Tuple.Create(i, ObservationTypeToDisplayName(i))));
            // Only a type in the known list survives. Any other type in the config is set to null
            // here through the setter.
            ObservationType = ObservationTypes.FirstOrDefault(i => i.Item1 == config.ObservationType)?.Item1;
            // This is needed because the setter above returns early when the type is unchanged,
            // which would leave Units empty.
            OutputPropertyType = ObservationType?.GetPrimaryPropertyType();
            // Units holds the instances that GetUnits returned, so the config's unit is kept only
            // if it is one of those same instances. Otherwise Unit becomes null.
            Unit = Units.FirstOrDefault(i => ReferenceEquals(i, config.Unit));
        }

        public UserObservationConfig Config { get; }

        public Guid Id => Config.Id;

        public string Name
        {
            get => Config.Name;
            set
            {
                if (Config.Name == value)
                    return;

                Config.Name = value;

                NotifyOfPropertyChange();
            }
        }

        public bool IsEnabled
        {
            get => Config.IsEnabled;
            set
            {
                if (Config.IsEnabled == value)
                    return;

                Config.IsEnabled = value;

                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<Tuple<Type, string>> ObservationTypes { get; }

        public Type ObservationType
        {
            get => Config.ObservationType;
            set
            {
                if (Config.ObservationType == value)
                    return;

                Config.ObservationType = value;
                if (Config.ObservationType != null)
                {
                    OutputPropertyType = Config.ObservationType.GetPrimaryPropertyType();
                    Unit = UnitConverter.GetDisplayUnit(outputPropertyType);
                }

                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(ObservationTypeDisplayName));
            }
        }

        public string ObservationTypeDisplayName => ObservationTypeToDisplayName(Config.ObservationType);

        public Type OutputPropertyType
        {
            get => outputPropertyType;
            set
            {
                if (outputPropertyType == value)
                    return;

                outputPropertyType = value;
                // Unit is not reset in this branch, because the ObservationType setter chooses the
                // unit after this runs.
                if (outputPropertyType != null)
                {
                    Units.Clear();
                    Units.AddRange(outputPropertyType.GetUnits());
                }
                else
                {
                    Units.Clear();
                    Unit = null;
                }
            }
        }

        public double Value
        {
            get => Config.Value;
            set
            {
                if (Config.Value.EQ(value))
                    return;

                Config.Value = value;

                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<Unit> Units { get; }

        public Unit Unit
        {
            get => Config.Unit;
            set
            {
                if (ReferenceEquals(Config.Unit, value))
                    return;

                Config.Unit = value;

                NotifyOfPropertyChange();
            }
        }

        private static string ObservationTypeToDisplayName(Type obsType)
        {
            // The type name is split into words and " Observation" is removed, and a null type
            // shows as "--".
            return (obsType?.Name.SplitCamelCase().Replace(" Observation", "")) ?? "--";
        }
    }
}
