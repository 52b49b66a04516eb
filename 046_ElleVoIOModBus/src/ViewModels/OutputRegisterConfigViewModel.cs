/*
 * Edits one HoldingRegisterOutputConfig, which maps a property of a selectable data source onto
 * holding registers, writing each change straight into the config. The choices cascade: the data
 * source decides which properties are listed, and the chosen property decides which units are
 * listed. The constructor restores the saved selection by setting backing fields directly, so
 * loading does not overwrite the config with default picks. The setters, used for later changes,
 * select the first property and the first unit.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Modbus.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.Modbus.ViewModels
{
    internal class OutputRegisterConfigViewModel : BindableObject
    {
        private DataSource dataSource;
        private PropertyInfo propertyInfo;
        private Unit unit;

        public OutputRegisterConfigViewModel(HoldingRegisterOutputConfig config,
            BindableCollection<ValueDataType> valueDataTypes)
        {
            Config = config;
            ValueDataTypes = valueDataTypes;
            // Only data sources marked IsSelectable in the realtime observation service are
            // offered; the list is copied once, at construction.
            DataSources = new BindableCollection<DataSource>
                (RealTimeObservationService.Instance.AllDataSources.Where(i => i.IsSelectable));

            // Matched by the saved Id. An unknown or empty Id leaves no data source, and therefore
            // no properties and no units.
            dataSource = DataSources.FirstOrDefault(i => i.Id == Config.DataSourceId);

            Properties = new BindableCollection<PropertyInfo>();

            if (dataSource != null)
            {
                Properties.AddRange(ModbusHoldingRegisterOutputDataSource.GetProperties(dataSource?.ObservationType));
            }

            propertyInfo = Properties.FirstOrDefault(i => i.Name == config.PropertyName);

            Units = new BindableCollection<Unit>();

            if (propertyInfo != null)
            {
                Units.AddRange(ModbusHoldingRegisterOutputDataSource.GetUnits(propertyInfo.PropertyType));
            }

            // Set through the property so that a matched unit is recorded. With no match the value
            // stays null and UnitName is left as saved.
            Unit = Units.FirstOrDefault(i => i.Name == config.UnitName);
        }

        public HoldingRegisterOutputConfig Config { get; }

        public string Name
        {
            get => Config.Name;
            set => Config.Name = value;
        }

        public int StartingRegister
        {
            get => Config.StartingRegister;
            set
            {
                if (Config.StartingRegister == value)
                {
                    return;
                }

                Config.StartingRegister = value.Clamp(0, 10000);
                NotifyOfPropertyChange(nameof(StartingRegister));
                NotifyOfPropertyChange(nameof(Address));
            }
        }

        /// <summary>
        /// The same 4xxxx display form as for holding-register reads: register 0 shows as 40001.
        /// </summary>
        public int Address => StartingRegister + 40001;

        public double Scale
        {
            get => Config.Scale;
            set => Config.Scale = value;
        }

        public BindableCollection<ValueDataType> ValueDataTypes { get; }

        public ValueDataType ValueDataType
        {
            get => Config.ValueDataType;
            set => Config.ValueDataType = value;
        }

        public BindableCollection<DataSource> DataSources { get; }

        public DataSource DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource == value)
                {
                    return;
                }

                dataSource = value;

                // Clearing the selection stores Guid.Empty and leaves Properties empty.
                Config.DataSourceId = dataSource?.Id ?? Guid.Empty;

                Properties.Clear();

                if (dataSource == null)
                {
                    return;
                }

                Properties.AddRange(ModbusHoldingRegisterOutputDataSource.GetProperties(dataSource.ObservationType));
                // Selecting the first property cascades through the PropertyInfo setter, which
                // refills Units and picks the first unit.
                PropertyInfo = Properties.FirstOrDefault();
            }
        }

        public BindableCollection<PropertyInfo> Properties { get; }

        public PropertyInfo PropertyInfo
        {
            get => propertyInfo;
            set
            {
                if (propertyInfo == value)
                {
                    return;
                }

                propertyInfo = value;

                // A null property stores an empty PropertyName and leaves Units empty.
                Config.PropertyName = propertyInfo?.Name ?? string.Empty;

                Units.Clear();

                if (propertyInfo == null)
                {
                    return;
                }

                Units.AddRange(ModbusHoldingRegisterOutputDataSource.GetUnits(propertyInfo.PropertyType));
                Unit = Units.FirstOrDefault();
                NotifyOfPropertyChange(nameof(PropertyInfo));
            }
        }


        public BindableCollection<Unit> Units { get; }

        public Unit Unit
        {
            get => unit;
            set
            {
                if (unit == value)
                {
                    return;
                }

                unit = value;

                Config.UnitName = unit?.Name ?? string.Empty;

                NotifyOfPropertyChange(nameof(Unit));
            }
        }
    }
}
