/*
 * Edits a working copy of one alarm data source's settings and builds a new AlarmDataSource from
 * them. The fields are loaded from the wrapped model in RevertChanges and compared back against it
 * in HasChanges. Choosing a data source fills Properties from its observation type and selects the
 * first property, which in turn fills Units and selects the first unit, so choices cascade
 * downward. CreateAlarmDataSource produces either a real-time source (data source, property, unit)
 * or a static value, depending on IsRealTime. Name validation runs through the string indexer,
 * which also sets the error flag that IsValid reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ElleVo.Alarm.LocalizedResources;
using ElleVo.Alarm.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Alarm.ViewModels
{
    internal class AlarmDataSourceViewModel : BindableObject
    {
        private DataSource dataSource;

        private readonly AlarmDataSource alarmDataSource;

        private PropertyInfo propertyInfo;
        private Unit unit;
        private string name;
        private bool isRealTime;
        private double staticValue;

        /// <summary>
        /// Bit flags marking fields that currently fail validation; Name is the only member, so any
        /// nonzero value means the name is invalid.
        /// </summary>
        [Flags]
        protected enum PropertyFields
        {
            Name = 1
        }

        private PropertyFields propertyError;
        private bool error;

        public AlarmDataSourceViewModel(AlarmDataSource alarmDataSource)
        {
            Properties = new AddRangeObservableCollection<PropertyInfo>();
            Units = new AddRangeObservableCollection<Unit>();
            this.alarmDataSource = alarmDataSource;
            RevertChanges();
        }

        public AlarmDataSource AlarmDataSource => alarmDataSource;

        /// <summary>
        /// Null entries in the observation service's collection are filtered out before being
        /// offered.
        /// </summary>
        public IEnumerable<DataSource> DataSources => RealTimeObservationService.Instance.Where(s => s != null);

        public DataSource DataSource
        {
            get { return dataSource; }
            set
            {
                // Assigning the same source again does nothing, so the current property and unit
                // choices survive.
                if (dataSource != value)
                {
                    dataSource = value;
                    if (dataSource?.ObservationType != null)
                    {
                        var properties = AlarmDataSource.GetProperties(dataSource.ObservationType);
                        Properties.Reset(properties);
                        PropertyInfo = Properties.FirstOrDefault();
                    }
                    else
                    {
                        // Without an observation type there are no properties to offer;
                        // PropertyInfo becomes null, which leaves Units and Unit as they were.
                        Properties.Clear();
                        PropertyInfo = null;
                    }
                    
                    NotifyOfPropertyChange("DataSource");
                }
            }
        }

        public AddRangeObservableCollection<PropertyInfo> Properties { get; }

        public PropertyInfo PropertyInfo
        {
            get { return propertyInfo; }
            set
            {
                propertyInfo = value;

                if (propertyInfo != null)
                {
                    // Units are offered for the chosen property's type, and the first one becomes
                    // the default choice.
                    Units.Reset(AlarmDataSource.GetUnits(propertyInfo.PropertyType));
                    Unit = Units.FirstOrDefault();
                }
                NotifyOfPropertyChange("PropertyInfo");
            }
        }

        public AddRangeObservableCollection<Unit> Units { get; private set; }

        public Unit Unit
        {
            get { return unit; }
            set
            {
                unit = value;
                NotifyOfPropertyChange("Unit");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyOfPropertyChange("Name");
            }
        }

        public bool IsRealTime
        {
            get { return isRealTime; }
            set
            {
                isRealTime = value;
                NotifyOfPropertyChange("IsRealTime");
                // IsStatic is derived from IsRealTime, so its change is announced together with
                // it.
                NotifyOfPropertyChange("IsStatic");
            }
        }

        public bool IsStatic => !IsRealTime;

        public double StaticValue
        {
            get { return staticValue; }
            set
            {
                staticValue = value;
                NotifyOfPropertyChange("StaticValue");
            }
        }

        public AlarmDataSource CreateAlarmDataSource()
        {
            var output = IsRealTime ? CreateRealTimeDataSource() : CreateStaticDataSource();
            // Name is applied again after creation, so the result carries the edited name
            // whichever factory built it.
            output.Name = Name;
            return output;
        }

        private AlarmDataSource CreateRealTimeDataSource()
        {
            return AlarmSourceFactory.Create(Name, DataSource, PropertyInfo, Unit);
        }

        private AlarmDataSource CreateStaticDataSource()
        {
            return AlarmSourceFactory.CreateStatic(Name, StaticValue);
        }

        public void RevertChanges()
        {
            // Order matters: DataSource and PropertyInfo cascade into default property and unit
            // choices, so the saved PropertyInfo and Unit are assigned after them to overwrite
            // those defaults.
            Name = alarmDataSource.Name;
            DataSource = alarmDataSource.DataSource;
            PropertyInfo = alarmDataSource.PropertyInfo;
            Unit = alarmDataSource.Unit;
            IsRealTime = alarmDataSource.IsRealTime;
            StaticValue = alarmDataSource.StaticValue;
        }

        public bool HasChanges()
        {
            if (Name != alarmDataSource.Name)
            {
                return true;
            }

            if (DataSource != alarmDataSource.DataSource)
            {
                return true;
            }

            if (PropertyInfo != alarmDataSource.PropertyInfo)
            {
                return true;
            }

            if (Unit != alarmDataSource.Unit)
            {
                return true;
            }

            if (StaticValue != alarmDataSource.StaticValue)
            {
                return true;
            }

            if (IsRealTime != alarmDataSource.IsRealTime)
            {
                return true;
            }

            return false;
        }

        public bool IsValid()
        {
            // IsError returns the flag from the last indexer evaluation, so the name must have
            // been checked through the indexer for this result to reflect it.
            return (IsValidRealTime() || IsValidStatic()) && !IsError();
        }

        private bool IsValidRealTime()
        {
            return IsRealTime &&
                   DataSource != null &&
                   DataSource.ObservationType != null &&
                   PropertyInfo != null &&
                   Unit != null;
        }

        private bool IsValidStatic()
        {
            return !IsRealTime &&
                    StaticValue.IsValid();
        }

        public bool IsError()
        {
            return error;
        }

        public virtual string this[string property]
        {
            get
            {
                string output = null;
                // Only "Name" is checked; any other property returns null but still recomputes
                // error from flags left by earlier calls.
                if (property == "Name")
                {
                    if (String.IsNullOrEmpty(Name))
                    {
                        output = "Please specify a name";
                        propertyError |= PropertyFields.Name;
                    }
                    else if (Name.Any(s => !Char.IsLetterOrDigit(s)))
                    {
                        output = "Invalid name - use letters and numbers only.";
                        propertyError |= PropertyFields.Name;
                    }
                    else
                    {
                        propertyError &= ~PropertyFields.Name;
                    }
                }

                // Any remaining flag bit keeps the view model in error until a later Name check
                // clears it.
                error = propertyError > 0;
                return output;
            }
        }
    }
}
