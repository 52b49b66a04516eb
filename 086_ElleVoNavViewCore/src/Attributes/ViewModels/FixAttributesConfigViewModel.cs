/*
 * Edits a list of attribute configurations. Each wrapper exposes one configuration's label and its
 * comma-joined possible values for binding. The screen keeps a bindable list of wrappers in step
 * with the caller's list. That List is held by reference and changed in place by Add and Remove,
 * so the changes appear wherever the list is shared. Add and Remove are enabled only for
 * supervisors.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Attributes.Models;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Attributes.ViewModels
{
    public class FixAttributeConfigViewModel : BindableObject
    {
        private readonly FixAttributeConfig model;

        public FixAttributeConfigViewModel(FixAttributeConfig model)
        {
            this.model = model;
        }

        public FixAttributeConfig Model => model;

        public string Label
        {
            get => model.Label;
            set
            {
                model.Label = value;
                NotifyOfPropertyChange(nameof(Label));
            }
        }

        public string PossibleValuesString
        {
            // Joins with commas only, so after a set that used semicolons, reading the value back
            // shows commas in their place.
            get => string.Join(",", model.PossibleValues);
            set
            {
                // Semicolons also work as separators: "a;b,c" becomes a, b and c. Spaces are kept,
                // and empty input gives one empty entry.
                model.PossibleValues = value.Replace(';', ',').Split(',').ToList();
                NotifyOfPropertyChange(nameof(PossibleValuesString));
            }
        }
    }

    public class FixAttributesConfigViewModel : Screen, IAddRemove
    {
        private readonly List<FixAttributeConfig> configItems;
        private FixAttributeConfigViewModel selectedItem;

        public FixAttributesConfigViewModel(List<FixAttributeConfig> configItems)
        {
            DisplayName = @"Attributes";
            this.configItems = configItems;
            // Passes this screen as the IAddRemove target of the add and remove buttons.
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            Items = new BindableCollection<FixAttributeConfigViewModel>();
            Items.AddRange(configItems.Select(s => new FixAttributeConfigViewModel(s)));
        }

        public BindableCollection<FixAttributeConfigViewModel> Items { get; set; }

        public FixAttributeConfigViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public bool CanRemove() => (SelectedItem != null) && Security.IsSupervisor;

        public void Remove()
        {
            // Removes the model from the backing list first, then drops its wrapper. SelectedItem
            // must be non-null, which CanRemove requires.
            configItems.Remove(SelectedItem.Model);
            Items.Remove(SelectedItem);
        }

        public bool CanAdd() => Security.IsSupervisor;

        public void Add()
        {
            // Adds a blank configuration to both lists, so the two lists stay in the same order.
            var newItem = new FixAttributeConfig();
            configItems.Add(newItem);
            Items.Add(new FixAttributeConfigViewModel(newItem));
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }

    }

}
