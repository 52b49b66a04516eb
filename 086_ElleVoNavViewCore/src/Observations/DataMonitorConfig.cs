using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// A class to contain configuration for a DataMonitorConfigItem.
    /// </summary>
    public class DataMonitorConfigItem : BindableObject, IEquatable<DataMonitorConfigItem>, IDataErrorInfo
    {
        /// <summary>
        /// Gets an empty instance of a DataMonitorConfigItem
        /// </summary>
        public static DataMonitorConfigItem None
        {
            get
            {
                // Create a data source with no observation source
                var dataSource = DataSource<DoubleObservation>.None;

                // Take the first property and build a list of its units
                var propertyInfo = UnitConverter.GetProperties(dataSource.ObservationType).First();
                // Only the first property and its first unit are taken; this throws if the
                // observation type exposes no convertible properties or units.
                var unit = UnitConverter.GetUnits(propertyInfo.PropertyType).First();

                // Create the empty setting object
                return new DataMonitorConfigItem(Guid.Empty)
                {
                    DisplayName = "None",
                    DataSource = dataSource,
                    Format = string.Empty,
                    PropertyInfo = propertyInfo,
                    Unit = unit
                };
            }
        }


        private DataSource dataSource;
        private PropertyInfo propertyInfo;
        private string displayName;
        private Unit unit;
        private string format;

        /// <summary>
        /// Initialize new instance of <see cref="DataMonitorConfigItem"/>.
        /// </summary>
        /// <param name="id">The Id.</param>
        public DataMonitorConfigItem(Guid id)
        {
            Id = id;

            Properties = new BindableCollection<PropertyInfo>();
            Units = new BindableCollection<Unit>();
            Formats = new BindableCollection<string>();

            // Items start out with a five-second max age; the copy constructor then overwrites it
            // with the source's value.
            MaxAge = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Initialize new instance of the <see cref="DataMonitorConfigItem"/> class based on existing instance.
        /// </summary>
        /// <param name="other">Other instance of the <see cref="DataMonitorConfigItem"/> class.</param>
        public DataMonitorConfigItem(DataMonitorConfigItem other) :
            this(other.Id)
        {
            // DataSource is assigned before PropertyInfo, and PropertyInfo before Unit and Format,
            // because each setter resets the lists and values that follow it.
            DataSource = other.DataSource;
            PropertyInfo = other.PropertyInfo;
            Unit = other.Unit;
            Format = other.Format;
            DisplayName = other.DisplayName;
            MaxAge = other.MaxAge;
        }

        /// <summary>
        /// Gets the Id.
        /// </summary>
        /// <value>
        /// The Id.
        /// </value>
        public Guid Id { get; }

        /// <summary>
        /// Override to exclude any property names
        /// </summary>
        public IEnumerable<string> ExcludedPropertyNames { get; set; }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>
        /// The data source.
        /// </value>
        public DataSource DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource == value)
                {
                    return;
                }

                // The property list is rebuilt only when the observation type differs, so
                // switching between two sources of the same type keeps the chosen property, unit
                // and format.
                var typeChanged = dataSource?.ObservationType != value?.ObservationType;
                dataSource = value;
                if (dataSource is not null)
                {
                    if (typeChanged)
                    {
                        Properties.Clear();
                        // Exclusions are read when the type changes, so ExcludedPropertyNames must
                        // be set before DataSource to have any effect.
                        if (ExcludedPropertyNames is not null &&
                            ExcludedPropertyNames.Any())
                        {
                            Properties.AddRange(UnitConverter.GetProperties(dataSource.ObservationType).
                                                Where(s => !ExcludedPropertyNames.Contains(s.Name)));
                        }
                        else
                        {
                            Properties.AddRange(UnitConverter.GetProperties(dataSource.ObservationType));
                        }

                        // Picking the first property cascades through the PropertyInfo setter into
                        // Units, Unit, Formats and Format.
                        PropertyInfo = Properties.FirstOrDefault();
                    }

                }
                else
                {
                    // Clearing the source clears the property, which in turn clears units and
                    // formats.
                    Properties.Clear();
                    PropertyInfo = null;
                }

                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        public BindableCollection<PropertyInfo> Properties { get; }

        /// <summary>
        /// Gets or sets the property information.
        /// </summary>
        /// <value>
        /// The property information.
        /// </value>
        public PropertyInfo PropertyInfo
        {
            get => propertyInfo;
            set
            {
                if (propertyInfo == value)
                {
                    return;
                }

                // The type is compared before the lookup below, so the unit list is rebuilt only
                // when the property type actually changes.
                var typeChanged = propertyInfo?.PropertyType != value?.PropertyType;
                propertyInfo = value;
                // The value passed in is replaced by the matching entry in Properties, looked up
                // by name; a property that is not in that list becomes null.
                propertyInfo = Properties.FirstOrDefault(i => i.Name == value?.Name);
                if (propertyInfo != null)
                {
                    if (typeChanged)
                    {
                        Units.Clear();
                        Units.AddRange(propertyInfo.PropertyType.GetUnits());

                        // Setting Unit here also refreshes Formats and picks the default Format
                        // for that unit.
                        Unit = propertyInfo.PropertyType.GetDisplayUnit();
                    }

                }
                else
                {
                    Units.Clear();
                    // The unit field is cleared directly, because the Unit setter needs a selected
                    // property to look up formats.
                    unit = null;
                    NotifyOfPropertyChange(nameof(Unit));
                    Formats.Clear();
                    Format = null;
                }

                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets the units.
        /// </summary>
        /// <value>
        /// The units.
        /// </value>
        public BindableCollection<Unit> Units { get; }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        public Unit Unit
        {
            get => unit;
            set
            {
                unit = value;

                // Update formats
                Formats.Clear();
                // The setter reads the stored propertyInfo field, so a property must be selected
                // before any unit is assigned.
                Formats.AddRange(propertyInfo.PropertyType.GetUnitStringFormats(unit));

                // Assign default format
                Format = propertyInfo.PropertyType.GetUnitStringFormat(unit);

                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets the formats.
        /// </summary>
        /// <value>
        /// The formats.
        /// </value>
        public BindableCollection<string> Formats { get; }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public string Format
        {
            get => format;
            set
            {
                format = value;

                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets or sets max age of source value.
        /// </summary>
        public TimeSpan MaxAge { get; set; }

        [Flags]
        protected enum PropertyFields
        {
            DisplayName = 1 << 0,
        }
        /// <summary>
        /// One bit per validated field; a field's bit is set while that field is invalid and
        /// cleared once it is valid.
        /// </summary>
        protected PropertyFields propertyError = 0;
        protected bool error;


        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(DataMonitorConfigItem other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // This compares field by field using reference equality for DataSource, PropertyInfo
            // and Unit; Properties, Units, Formats and ExcludedPropertyNames are not compared.
            return Id == other.Id &&
                   DataSource == other.DataSource &&
                   PropertyInfo == other.PropertyInfo &&
                   Unit == other.Unit &&
                   DisplayName == other.DisplayName &&
                   Format == other.Format &&
                   MaxAge == other.MaxAge;
        }

        /// <summary>
        /// Gets an error string for the whole node. Not supported!
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public string Error => throw new NotSupportedException();

        /// <summary>
        /// Used to determine if the node contains any errors.
        /// </summary>
        /// <returns>True if node has errors, false otherwise.</returns>
        public bool IsError()
        {
            return error;
        }

        /// <summary>
        /// Gets an error string for the specified property.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public virtual string this[string property]
        {
            get
            {
                // A property without a rule yields null, which means it has no error.
                string result = null;

                switch (property)
                {
                    case (nameof(DisplayName)):
                        if (string.IsNullOrEmpty(DisplayName))
                        {
                            result = "Please specify a name";
                            propertyError |= PropertyFields.DisplayName;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.DisplayName;
                        }
                        break;
                }

                // Update overall error state.
                error = propertyError > 0;

                return result;
            }
        }

    }

    /// <summary>
    /// Configuration for a DataMonitor object
    /// </summary>
    public class DataMonitorConfig : IEquatable<DataMonitorConfig>
    {
        public static IEnumerable<DataSource> GetAvailableDataSources(Type requiredAttribute = null)
        {
            // First provide the default observation source - None
            yield return DataSource<DoubleObservation>.None;

            var dataSources = RealTimeObservationService.Instance.AllDataSources;
            foreach (var source in dataSources)
            {
                // When a required attribute is given, a source is kept only if its observation
                // type carries that attribute; with no attribute, every source is listed.
                if (requiredAttribute is not null && !source.ObservationType.HasAttribute(requiredAttribute))
                {
                    continue;
                }

                // Return all other possible data sources that had those attributes
                yield return source;
            }
        }

        public static DataMonitorConfig Default => new DataMonitorConfig(new[] { DataMonitorConfigItem.None });


        /// <summary>
        /// Construct a DataMonitorConfig object using the specified list of property sources.
        /// </summary>
        /// <param name="monitoredSources">The individual properties that this monitor will monitor.</param>
        public DataMonitorConfig(IReadOnlyCollection<DataMonitorConfigItem> monitoredSources)
        {
            // An empty collection is allowed; only a null collection is rejected.
            MonitoredSources = monitoredSources ?? throw new ArgumentNullException();

            // Initialize some reasonable defaults
            Timeout = TimeSpan.FromSeconds(30);
        }

        /// <summary>
        /// The timeout to wait when no values are received before considering the monitor as out-of-date.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// The individual data sources that this monitor will monitor.
        ///
        /// This object describes the source and the attributes of the object it is monitoring.
        /// </summary>
        public IReadOnlyCollection<DataMonitorConfigItem> MonitoredSources { get; }

        /// <summary>
        /// Determines whether this instance is equal to the specified object.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(DataMonitorConfig other)
        {
            if (other is null)
            {
                return false;
            }

            // Same number of monitored sources
            if (MonitoredSources.Count != other.MonitoredSources.Count)
            {
                return false;
            }

            // Other properties equal
            if (Timeout != other.Timeout)
            {
                return false;
            }

            // Each monitored item config equal
            return MonitoredSources.SequenceEqual(other.MonitoredSources);
        }
    }
}
