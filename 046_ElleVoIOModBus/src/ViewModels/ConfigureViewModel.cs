/*
 * Edits a Modbus slave's slave id, word order and override flag on a separate config copy. It also
 * hosts the holding-register input and output editors as child screens. HasChanges and SaveChanges
 * cover the copy and both children, and Save applies the copy, the outputs, then the inputs before
 * NotifyConfigurationChanged. Validation uses IDataErrorInfo: the indexer records failing fields
 * in a bit mask that IsValid reads through IsError.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.IO.ModBus.ViewModels;
using Modbus.Device;

namespace ElleVo.IO.Modbus.ViewModels
{
    internal class ConfigureViewModel : SaveableScreen, IDataErrorInfo
    {
        private ElleVo.IO.Modbus.Models.ModbusSlaveConfig config;
        /// <summary>
        /// This bit mask holds the fields whose last check failed, one bit per PropertyFields
        /// member, so several fields could be tracked independently.
        /// </summary>
        private PropertyFields propertyError;
        [Flags]
        enum PropertyFields
        {
            SlaveId = 1,
        }
        /// <summary>
        /// This caches the result of the last indexer call, so IsError reflects only checks that
        /// have already been requested for a property.
        /// </summary>
        private bool error;

        public ConfigureViewModel(Modbus modbus) : base(DialogButtons.SaveRevertClose)
        {
            Modbus = modbus;
            DisplayName = "Configure Modbus Slave";
            // Bound properties read and write this copy built from modbus.Config, so edits stay
            // off the model until SaveChanges.
            config = new ElleVo.IO.Modbus.Models.ModbusSlaveConfig(modbus.Config);
            WordOrderOptions = new BindableCollection<Tuple<ModbusEndianWordOrder, string>>(Models.ModbusSlaveConfig.ModbusEndianWordOrderOptions);

            ConfigureModbusHoldingRegisterOutputVm = new ConfigureModbusHoldingRegisterOutputViewModel(modbus.HoldingRegisterOutputs);
            ConfigureModbusHoldingRegisterInputVm = new ConfigureModbusHoldingRegisterInputViewModel(modbus.HoldingRegisterReadStrategy);
        }

        public Modbus Modbus { get; }

        public int SlaveId
        {
            get => config.SlaveId;
            set
            {
                config.SlaveId = value;
                NotifyOfPropertyChange(nameof(SlaveId));
            }
        }


        public BindableCollection<Tuple<ModbusEndianWordOrder, string>> WordOrderOptions { get; }
        public ModbusEndianWordOrder WordOrder
        {
            get => config.WordOrder;
            set
            {
                config.WordOrder = value;
                NotifyOfPropertyChange(nameof(WordOrder));
            }
        }

        public bool OverrideInactiveStation
        {
            get => config.OverrideInactiveStation;
            set
            {
                config.OverrideInactiveStation = value;
                NotifyOfPropertyChange(nameof(OverrideInactiveStation));
            }
        }

        public ConfigureModbusHoldingRegisterInputViewModel ConfigureModbusHoldingRegisterInputVm { get; set; }
        public ConfigureModbusHoldingRegisterOutputViewModel ConfigureModbusHoldingRegisterOutputVm { get; set; }

        public override bool IsValid()
        {
            // The input editor must be valid first. After that the result depends only on the
            // SlaveId error flag.
            if (!ConfigureModbusHoldingRegisterInputVm.IsValid()) return false;
            return !IsError();
        }

        public override bool HasChanges()
        {
            return !config.Equals(Modbus.Config) ||
                   ConfigureModbusHoldingRegisterOutputVm.HasChanges() ||
                   ConfigureModbusHoldingRegisterInputVm.HasChanges();
        }

        public override void SaveChanges()
        {
            // The slave config is applied first and each child then saves its registers, which may
            // show an overlap prompt. NotifyConfigurationChanged runs only after all three
            // updates.
            Modbus.UpdateConfig(config);
            ConfigureModbusHoldingRegisterOutputVm.SaveChanges();
            ConfigureModbusHoldingRegisterInputVm.SaveChanges();
            Modbus.NotifyConfigurationChanged();
        }

        public override void RevertChanges()
        {
            // A fresh copy replaces the edited one. The empty-name notification below tells
            // bindings that every property changed, so SlaveId, WordOrder and
            // OverrideInactiveStation refresh.
            config = new ElleVo.IO.Modbus.Models.ModbusSlaveConfig(Modbus.Config);
            ConfigureModbusHoldingRegisterInputVm.RevertChanges();
            ConfigureModbusHoldingRegisterOutputVm.RevertChanges();
            NotifyOfPropertyChange(string.Empty);
        }

        public string Error
        {
            // Always null, because errors are reported per property through the indexer.
            get { return null; }
        }

        public bool IsError()
        {
            return error;
        }

        public string this[string property]
        {
            get
            {
                string result = null;
                switch (property)
                {
                    case "SlaveId":
                        // Values from 0 to 247 are accepted. For example, 300 returns the message
                        // and sets the SlaveId bit, making error true. A later 10 clears the bit,
                        // and error becomes false.
                        if (SlaveId < 0 || SlaveId > 247)
                        {
                            result = "Valid values for Slave Id are between 0 and 247";
                            propertyError |= PropertyFields.SlaveId;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.SlaveId;
                        }
                        break;
                    default:
                        break;
                };
                // This is recomputed on every call, even for properties without a check, so it
                // follows whichever bits are still set.
                error = (int)propertyError > 0;
                return result;
            }
        }

    }

}
