/*
 * Shows the calibrations found in a database with a None entry placed first and selected, and
 * closes with a true result when OK is pressed. OK stays disabled until a real entry other than
 * None is chosen.
 */
using ElleVo.Common.Commands;
using ElleVo.UsblCal.Import;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.UsblCal.ViewModels
{
    internal class SelectCalFromDatabaseViewModel : Caliburn.Micro.Screen
    {
        private CalDbReference selectedItem;
        private RelayCommand okCommand;

        public SelectCalFromDatabaseViewModel(IEnumerable<CalDbReference> availableItems)
            : base()
        {
            DisplayName = "Select Cal";

            AvailableItems = new List<CalDbReference>();
            // None always comes first, so the list is never empty even when the source yields no
            // items.
            AvailableItems.Add(CalDbReference.None);
            AvailableItems.AddRange(availableItems);

            // First() cannot throw here because None was added above.
            SelectedItem = AvailableItems.First();
        }

        public List<CalDbReference> AvailableItems { get; set; }

        public CalDbReference SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // Created once on first read and reused afterwards.
                    okCommand = new RelayCommand(param => Ok(), param => CanOk());
                }

                return okCommand;
            }
        }

        private void Ok()
        {
            TryClose(true);
        }

        public bool CanOk()
        {
            // None is compared by reference, so only that exact instance blocks OK.
            return SelectedItem != null && SelectedItem != CalDbReference.None;
        }
    }
}
