/*
 * Edits a working list of holding-register output configurations behind Save and Revert, pairing
 * each config with an OutputRegisterConfigViewModel row. The working list and rows are loaded from
 * ModbusHoldingRegisterOutputs and change together on Add and Remove. SaveChanges may offer to
 * rebuild overlapping registers, applies the list to the model, and then reloads so the dialog
 * mirrors what was stored.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Modbus.Models;


namespace ElleVo.IO.Modbus.ViewModels
{
    internal class ConfigureModbusHoldingRegisterOutputViewModel : SaveableScreen, IAddRemove
    {
        private readonly ModbusHoldingRegisterOutputs output;
        /// <summary>
        /// This is the editable copy. SaveChanges may replace it with the result of MakeValid, so
        /// it is not readonly.
        /// </summary>
        private List<HoldingRegisterOutputConfig> outputRegisterConfigs;


        public ConfigureModbusHoldingRegisterOutputViewModel(ModbusHoldingRegisterOutputs output) : base(DialogButtons.SaveRevert)
        {
            this.output = output;
            outputRegisterConfigs = new List<HoldingRegisterOutputConfig>();

            ValueTypes = new BindableCollection<ValueDataType>(ModbusHoldingRegisterRead.ValueTypes);

            OutputRegisterVMs = new BindableCollection<OutputRegisterConfigViewModel>();
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.AddRemove, this);
            // ValueTypes and OutputRegisterVMs must be assigned before this call, because
            // LoadFromModel clears the collection and gives ValueTypes to each row.
            LoadFromModel();
        }

        public BindableCollection<OutputRegisterConfigViewModel> OutputRegisterVMs { get; set; }

        private OutputRegisterConfigViewModel selectedOutputRegister;
        public OutputRegisterConfigViewModel SelectedOutputRegister
        {
            get => selectedOutputRegister;
            set
            {
                selectedOutputRegister = value;
                NotifyOfPropertyChange(nameof(SelectedOutputRegister));
            }
        }

        public BindableCollection<ValueDataType> ValueTypes { get; }

        public bool CanRemove()
        {
            return SelectedOutputRegister != null;
        }

        public void Remove()
        {
            if(SelectedOutputRegister == null) return;
            // The config leaves the working list together with its row, keeping both lists in step
            // for HasChanges and SaveChanges.
            outputRegisterConfigs.Remove(SelectedOutputRegister.Config);
            var index = OutputRegisterVMs.IndexOf(SelectedOutputRegister);
            OutputRegisterVMs.RemoveAt(index);
            // Removing index 2 of three rows selects index 1. Removing the only row gives -1, so
            // the selection is not reassigned.
            index = (index - 1).Clamp(-1, OutputRegisterVMs.Count - 1);
            if (index != -1)
                SelectedOutputRegister = OutputRegisterVMs[index];
        }

        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            // The next register follows the row with the highest StartingRegister. An empty list
            // passes null to CreateNext.
            var newOutputRegister = HoldingRegisterOutputConfig.CreateNext(OutputRegisterVMs.OrderByDescending(i => i.StartingRegister).FirstOrDefault()?.Config);
            outputRegisterConfigs.Add(newOutputRegister);
            var vm = new OutputRegisterConfigViewModel(newOutputRegister, ValueTypes);
            OutputRegisterVMs.Add(vm);
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        public override bool HasChanges()
        {
            // Order matters here: the same configs in a different order report a change.
            return !outputRegisterConfigs.SequenceEqual(output.OutputRegisters.Select(i => i.Config));
        }

        public override void SaveChanges()
        {
            if (!HoldingRegisterOutputConfig.IsValid(outputRegisterConfigs))
                if (MessageBox.Show("Registers overlap with each other. Do you wish to reset registers based on value size and the first register?", "Register Confict", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                    outputRegisterConfigs = HoldingRegisterOutputConfig.MakeValid(outputRegisterConfigs);

            // If the overlap prompt is declined, the list is applied as edited.
            output.UpdateConfig(outputRegisterConfigs);
            LoadFromModel();
        }

        private void LoadFromModel()
        {
            OutputRegisterVMs.Clear();
            outputRegisterConfigs.Clear();
            // The rows edit new objects built from each model config, so the model's own configs
            // stay untouched until UpdateConfig.
            outputRegisterConfigs.AddRange(output.OutputRegisters.Select(i => new HoldingRegisterOutputConfig(i.Config)));
            OutputRegisterVMs.AddRange(outputRegisterConfigs.Select(i => new OutputRegisterConfigViewModel(i, ValueTypes)));
        }

        public override void RevertChanges()
        {
            LoadFromModel();
        }
    }
}
