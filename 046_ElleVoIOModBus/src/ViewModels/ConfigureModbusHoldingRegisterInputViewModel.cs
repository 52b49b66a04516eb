/*
 * Edits a working list of holding-register read configurations inside a Save/Revert dialog. Each
 * config is paired with a row view model in InputRegisterVMs. LoadFromModel fills both lists from
 * the strategy's current registers, and Add and Remove change both lists together. Nothing reaches
 * the strategy until SaveChanges passes it the list, which may first be rebuilt if registers
 * overlap, and then reloads.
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
    internal class ConfigureModbusHoldingRegisterInputViewModel : SaveableScreen, IAddRemove
    {
        private readonly ModbusHoldingRegisterReadStrategy holding;
        /// <summary>
        /// This is the working copy the dialog edits. It is not readonly because SaveChanges can
        /// replace it with the list returned by MakeValid.
        /// </summary>
        private List<HoldingRegisterReadConfig> inputRegisterConfigs;

        public ConfigureModbusHoldingRegisterInputViewModel(ModbusHoldingRegisterReadStrategy holding) : base(DialogButtons.SaveRevert)
        {
            this.holding = holding;
            inputRegisterConfigs = new List<HoldingRegisterReadConfig>();

            InputRegisterVMs = new BindableCollection<HoldingRegisterReadConfigViewModel>();
            FieldTypes = new BindableCollection<FieldDefinitionDataType>(ImportSettings.GetSimpleTypes());
            ValueTypes = new BindableCollection<ValueDataType>(ModbusHoldingRegisterRead.ValueTypes);
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.AddRemove, this);
            // This call must come last because LoadFromModel clears InputRegisterVMs and passes
            // ValueTypes and FieldTypes to every row view model, so all three must already exist.
            LoadFromModel();
        }

        public BindableCollection<HoldingRegisterReadConfigViewModel> InputRegisterVMs { get; }

        private HoldingRegisterReadConfigViewModel selectedItem;
        public HoldingRegisterReadConfigViewModel SelectedItem
        {
            get { return selectedItem; }
            set { selectedItem = value; NotifyOfPropertyChange(nameof(SelectedItem)); }
        }

        public BindableCollection<FieldDefinitionDataType> FieldTypes { get; }
        public BindableCollection<ValueDataType> ValueTypes { get; }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        public bool CanRemove()
        {
            return SelectedItem != null;
        }

        public void Remove()
        {
            if (SelectedItem == null) return;
            inputRegisterConfigs.Remove(SelectedItem.ReadConfig);
            var index = InputRegisterVMs.IndexOf(SelectedItem);
            InputRegisterVMs.RemoveAt(index);
            // Selection moves to the row before the removed one. Removing index 3 of five rows
            // selects index 2. Removing index 0 gives -1, so SelectedItem is not reassigned.
            index = (index - 1).Clamp(-1, InputRegisterVMs.Count - 1);
            if(index != -1)
                SelectedItem = InputRegisterVMs[index];
        }

        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            // The new config is based on the row with the highest StartingRegister, not on the
            // last row in the list. With no rows, CreateNext receives null.
            var newReadConfig = HoldingRegisterReadConfig.CreateNext(InputRegisterVMs.OrderByDescending(i => i.StartingRegister).FirstOrDefault()?.ReadConfig);
            inputRegisterConfigs.Add(newReadConfig);
            var vm = new HoldingRegisterReadConfigViewModel(newReadConfig, ValueTypes, FieldTypes);
            InputRegisterVMs.Add(vm);
        }

        public override bool HasChanges()
        {
            // SequenceEqual compares element by element in order with the configs' own equality,
            // so reordering also counts as a change.
            return !inputRegisterConfigs.SequenceEqual(holding.Registers.Select(i => i.ReadConfig));
        }

        public override void SaveChanges()
        {
            // If the user answers Cancel, the overlapping list is still passed to UpdateConfig
            // unchanged.
            if(!HoldingRegisterReadConfig.IsValid(inputRegisterConfigs))
                if (MessageBox.Show("Registers overlap with each other. Do you wish to reset registers based on value size and the first register?", "Register Confict", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                    inputRegisterConfigs = HoldingRegisterReadConfig.MakeValid(inputRegisterConfigs);

            holding.UpdateConfig(inputRegisterConfigs);
            LoadFromModel();
        }

        private void LoadFromModel()
        {
            InputRegisterVMs.Clear();
            inputRegisterConfigs.Clear();
            // The rows wrap new config objects built from each register's ReadConfig, so edits
            // change these objects rather than the instances the strategy holds.
            inputRegisterConfigs.AddRange(holding.Registers.Select(i => new HoldingRegisterReadConfig(i.ReadConfig)));
            InputRegisterVMs.AddRange(inputRegisterConfigs.Select(i => new HoldingRegisterReadConfigViewModel(i, ValueTypes, FieldTypes)));
        }

        public override void RevertChanges()
        {
            LoadFromModel();
        }
    }
}
