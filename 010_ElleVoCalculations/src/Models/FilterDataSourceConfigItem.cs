/*
 * Holds one filter's choice of an observation data source, one property of that source's
 * observation type, and a unit for that property. The three are chained: setting DataSource
 * refills Properties from UnitConverter and selects the first entry. Selecting a property refills
 * Units and selects the property type's display unit. Each setter raises change notification for
 * bindings. Equality covers only the data source and the accuracy settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    class FilterDataSourceConfigItem : BindableObject, IEquatable<FilterDataSourceConfigItem>
    {
        private DataSource dataSource;
        private PropertyInfo propertyInfo;
        private Unit unit;

        /// <summary>
        /// Each instance gets a fresh Id, which Equals and GetHashCode ignore.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        public DataSource DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource == value)
                    return;

                // Only a change of ObservationType rebuilds Properties. Switching to another
                // source with the same type keeps the current property and unit selection.
                var dataSourceChanged = dataSource?.ObservationType != value?.ObservationType;
                dataSource = value;

                if (dataSource != null)
                {
                    if (dataSourceChanged)
                    {
                        Properties.Clear();
                        Properties.AddRange(UnitConverter.GetProperties(dataSource.ObservationType));
                        // Assigned through the property, not the field, so the Units and Unit
                        // cascade also runs.
                        PropertyInfo = Properties.FirstOrDefault();
                    }
                }
                else
                {
                    Properties.Clear();
                    PropertyInfo = null;
                }

                NotifyOfPropertyChange(nameof(DataSource));
            }
        }

        public bool OverrideAccuracy { get; set; }

        public double AccuracyValue { get; set; } = 0.0;

        public BindableCollection<PropertyInfo> Properties { get; } = new BindableCollection<PropertyInfo>();

        public PropertyInfo PropertyInfo
        {
            get => propertyInfo;
            set
            {
                if (propertyInfo == value)
                    return;

                // Only a change of PropertyType rebuilds Units. Picking another property of the
                // same type keeps the chosen Unit.
                var propertyChanged = propertyInfo?.PropertyType != value?.PropertyType;
                propertyInfo = value;

                // The stored value is replaced by the Properties entry with the same Name. A value
                // whose name is not in Properties, or null, leaves propertyInfo null and clears
                // Units and Unit.
                propertyInfo = Properties.FirstOrDefault(i => i.Name == value?.Name);
                if (propertyInfo != null)
                {
                    if (propertyChanged)
                    {
                        Units.Clear();
                        Units.AddRange(UnitConverter.GetUnits(propertyInfo.PropertyType));
                        Unit = UnitConverter.GetDisplayUnit(propertyInfo.PropertyType);
                    }
                }
                else
                {
                    Units.Clear();
                    Unit = null;
                }

                NotifyOfPropertyChange(nameof(PropertyInfo));
            }
        }

        public BindableCollection<Unit> Units { get; } = new BindableCollection<Unit>();

        public Unit Unit
        {
            get => unit;
            set
            {
                // Raises a notification on every assignment and does not check the value against
                // Units.
                unit = value;
                NotifyOfPropertyChange(nameof(Unit));
            }
        }

        public bool Equals(FilterDataSourceConfigItem other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // PropertyInfo, Unit and Id are not compared, so items differing only in those are
            // equal.
            return Equals(dataSource, other.dataSource) && OverrideAccuracy == other.OverrideAccuracy && AccuracyValue.Equals(other.AccuracyValue);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((FilterDataSourceConfigItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the same fields Equals compares, so equal items hash alike. unchecked
                // lets the multiply by 397 wrap instead of throwing.
                var hashCode = (dataSource is not null ? dataSource.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ OverrideAccuracy.GetHashCode();
                hashCode = (hashCode * 397) ^ AccuracyValue.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(FilterDataSourceConfigItem left, FilterDataSourceConfigItem right)
        {
            // The static object.Equals handles null operands before calling the Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(FilterDataSourceConfigItem left, FilterDataSourceConfigItem right)
        {
            return !Equals(left, right);
        }
    }
}
