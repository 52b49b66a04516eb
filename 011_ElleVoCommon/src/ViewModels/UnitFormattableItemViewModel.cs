/*
 * Edits a formattable item that has a selectable unit. Units is another name for SelectedUnit.
 * UnitName looks up the selected id among the model's (id, name) options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace ElleVo.Common.ViewModels
{
    public class UnitFormattableItemViewModel : FormattableItemViewModel
    {
        public UnitFormattableItemViewModel(FormattableItem formattable)
            : base(formattable)
        {
            HasUnit = true;
        }

        private IUnitFormattableItem UnitFormattableItem { get { return this.Model as IUnitFormattableItem; } }

        public int? Units
        {
            get
            {
                return SelectedUnit;
            }
            set
            {
                // Raises only the SelectedUnit notification, not one for Units or UnitName.
                SelectedUnit = value;
            }
        }

        public override string UnitName
        {
            get
            {
                // A null SelectedUnit matches no option. For example, with options (1, "m") and
                // (2, "ft") and SelectedUnit 2, the name is "ft". With no match the result is
                // "--".
                var selectedItem = UnitsOptions.FirstOrDefault(s => s.Item1 == SelectedUnit);
                if (selectedItem != null)
                {
                    return selectedItem.Item2;
                }

                return "--";
            }
        }

        public IEnumerable<Tuple<int, string>> UnitsOptions
        {
            get
            {
                // The constructor accepts any FormattableItem, so a model without unit support
                // yields an empty list.
                return (UnitFormattableItem == null) ? new List<Tuple<int, string>>() : UnitFormattableItem.UnitsOptions;
            }
        }
    }
}
