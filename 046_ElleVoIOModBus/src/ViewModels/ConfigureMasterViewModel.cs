/*
 * Dialog view model for a ModbusMaster: it edits a working copy of the master's config and hands
 * the register input and output settings to three child view models. IsValid needs both input
 * child models to be valid and SlaveId to be within 0–247. HasChanges compares the copy with the
 * live config and asks every child. SaveChanges applies the config, saves each child and then
 * notifies the master, while RevertChanges rebuilds the copy and refreshes every binding.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.IO.Modbus.Models;
using System.ComponentModel;
using System.Windows;
using Caliburn.Micro;

namespace ElleVo.IO.Modbus.ViewModels
{
    class ConfigureMasterViewModel : SaveableScreen, IDataErrorInfo
    {
        public ConfigureMasterViewModel(ModbusMaster modbus) : base(DialogButtons.OkCancelApply)
        {
            Modbus = modbus;
            DisplayName = "Configure Modbus Master";

            // Edits go to this copy; the master's live config changes only in SaveChanges.
            config = new ModbusMasterConfig(modbus.Config);
            WordOrderOptions = new BindableCollection<Tuple<ModbusEndianWordOrder, string>>(ModbusMasterConfig.ModbusEndianWordOrderOptions);
            ConfigureModbusHoldingRegisterOutputVm = new ConfigureModbusHoldingRegisterOutputViewModel(modbus.HoldingRegisterOutputs);
            ConfigureModbusHoldingRegisterInputVm = new ConfigureModbusHoldingRegisterInputViewModel(modbus.HoldingRegisterReadStrategy);
            ConfigureModbusInputRegisterInputVm = new ConfigureModbusInputRegisterInputViewModel(modbus.InputRegisterReadStrategy);
        }

        public ModbusMaster Modbus { get; }
        private ModbusMasterConfig config;

        public int SlaveId
        {
            get { return config.SlaveId; }
            set
            {
                config.SlaveId = value;
                NotifyOfPropertyChange(nameof(SlaveId));
            }
        }

        public int PollIntervalMSec
        {
            get { return (int)config.PollInterval.TotalMilliseconds; }
            set
            {
                // Values are clamped to between half a second and 365 days, so 200 ms is stored as
                // 500 ms; the getter truncates the stored value to whole milliseconds.
                config.PollInterval = TimeSpan.FromMilliseconds(value).Clamp(TimeSpan.FromSeconds(.5), TimeSpan.FromDays(365));
                NotifyOfPropertyChange(nameof(PollIntervalMSec));
            }
        }

        public BindableCollection<Tuple<ModbusEndianWordOrder, string>> WordOrderOptions { get; }

        public ModbusEndianWordOrder WordOrder
        {
            get { return config.WordOrder; }
            set
            {
                config.WordOrder = value;
                NotifyOfPropertyChange(nameof(WordOrder));
            }
        }

        public bool OverrideInactiveStation        
        {
            get { return config.OverrideInactiveStation; }
            set
            {
                config.OverrideInactiveStation = value;
                NotifyOfPropertyChange(nameof(OverrideInactiveStation));
            }
        }

        public ConfigureModbusHoldingRegisterInputViewModel ConfigureModbusHoldingRegisterInputVm { get; set; }
        public ConfigureModbusInputRegisterInputViewModel ConfigureModbusInputRegisterInputVm { get; set; }
        public ConfigureModbusHoldingRegisterOutputViewModel ConfigureModbusHoldingRegisterOutputVm { get; set; }

        public override bool IsValid()
        {
            // Only the two input child models are checked here; the output view model is saved
            // without a validity check.
            if (!ConfigureModbusInputRegisterInputVm.IsValid())
                return false;

            if (!ConfigureModbusHoldingRegisterInputVm.IsValid())
                return false;

            return !IsError();
        }

        public override bool HasChanges()
        {
            return !config.Equals(Modbus.Config) || ConfigureModbusHoldingRegisterOutputVm.HasChanges() || ConfigureModbusInputRegisterInputVm.HasChanges() || ConfigureModbusHoldingRegisterInputVm.HasChanges();
        }

        public override void SaveChanges()
        {
            // The master's config and the child settings are all applied before
            // NotifyConfigurationChanged, so listeners see the final state.
            Modbus.UpdateConfig(config);
            ConfigureModbusHoldingRegisterOutputVm.SaveChanges();
            ConfigureModbusInputRegisterInputVm.SaveChanges();
            ConfigureModbusHoldingRegisterInputVm.SaveChanges();
            Modbus.NotifyConfigurationChanged(); 
        }

        public override void RevertChanges()
        {
            config = new ModbusMasterConfig(Modbus.Config);
            ConfigureModbusHoldingRegisterInputVm.RevertChanges();
            ConfigureModbusInputRegisterInputVm.RevertChanges();
            ConfigureModbusHoldingRegisterOutputVm.RevertChanges();

            // An empty property name raises change notification for every property, refreshing all
            // bindings after the revert.
            NotifyOfPropertyChange(string.Empty);
        }

        public bool IsError()
        {
            return error;
        }

        /// <summary>
        /// Updated only when the indexer runs, which happens when a binding validates SlaveId, so
        /// IsError reports the result of the last validation.
        /// </summary>
        private bool error;

        // validation logic

        [Flags] // ReSharper disable once InconsistentNaming
        private enum PropertyFields { SlaveId = 0b1}
        private PropertyFields propertyError;

        public string Error => null;

        public string this[string property]
        {
            get
            {
                // return error or null if no error
                string result = null;

                if (property == nameof(SlaveId))
                {
                    // A SlaveId of 300 sets the SlaveId bit and makes error true; changing it back
                    // to 10 clears the bit and error becomes false.
                    if (SlaveId < 0 || SlaveId > 247)
                    {
                        result = "Valid values for Slave Id are between 0 and 247";
                        propertyError |= PropertyFields.SlaveId;
                    }
                    else 
                        propertyError &= ~PropertyFields.SlaveId;
                }

                error = (int) propertyError > 0;
                return result;
            }
        }

    }
}
