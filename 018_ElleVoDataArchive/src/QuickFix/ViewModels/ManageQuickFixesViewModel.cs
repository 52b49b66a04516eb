/*
 * Dialog screen that edits the quick fixes held by an IQuickFixManager. Each fix gets its own
 * QuickFixViewModel, and only the selected one is kept active: moving the selection deactivates
 * the old item and activates the new one. Save, revert and change detection are passed on to every
 * item. Add and Remove, by contrast, call the manager immediately rather than waiting for a save.
 * A new fix takes the first unused key counting up from F1, and Add is capped at 24 fixes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal sealed class ManageQuickFixesViewModel : SaveableScreen, IAddRemove
    {
        private readonly IQuickFixManager manager;
        private QuickFixViewModel           selectedItem;

        public ManageQuickFixesViewModel(IQuickFixManager manager, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel)
            : base(dialogButtons)
        {
            this.manager = manager;

            DisplayName = "Configure Quick Fixes";
            QuickFixes = new ObservableCollection<QuickFixViewModel>(
                manager.QuickFixes.Select(i => new QuickFixViewModel(i, DialogButtons.None)));
            SelectedItem = QuickFixes.FirstOrDefault();

            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
        }

        public ObservableCollection<QuickFixViewModel> QuickFixes { get; }

        public QuickFixViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (value == selectedItem)
                {
                    return;
                }

                // Passing true asks the old item to close as it deactivates. The equality check
                // above keeps a reselect of the same item from cycling it off and on.
                selectedItem?.TryDeactivate(true);
                selectedItem = value;
                selectedItem?.TryActivate();
                NotifyOfPropertyChange();
            }
        }

        public override bool HasChanges()
        {
            return QuickFixes.Any(i => i.HasChanges());
        }

        public override void SaveChanges()
        {
            foreach (var item in QuickFixes)
            {
                item.SaveChanges();
            }
        }

        public override void RevertChanges()
        {
            foreach (var item in QuickFixes)
            {
                item.RevertChanges();
            }
        }

        public bool CanRemove()
        {
            return selectedItem != null;
        }

        public void Remove()
        {
            var selected = selectedItem;
            if (selected != null && MessageBox.Show("Delete quick fix (" + selected.Name + ")?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                var index = QuickFixes.IndexOf(selected);
                QuickFixes.RemoveAt(index);
                manager.Remove(selected.QuickFix);

                // Keeps the same position selected after removal, or the new last item if the last
                // one was removed; if the list is now empty, index is -1 and the selection is
                // cleared.
                if (index >= QuickFixes.Count)
                {
                    index = QuickFixes.Count - 1;
                }

                if (index >= 0)
                {
                    SelectedItem = QuickFixes[index];
                }
                else
                {
                    SelectedItem = null;
                }
            }
        }

        public bool CanAdd()
        {
            // 8 * 3 is 24, so CanAdd turns false once 24 quick fixes exist.
            return QuickFixes.Count < 8 * 3;
        }

        public void Add()
        {
            // Steps through consecutive Key values from F1 until one is not used by any fix. For
            // example, with F1 and F2 taken it picks F3.
            Key quickFixKey = Key.F1;
            while (QuickFixes.Any(q => q.Key == quickFixKey))
            {
                quickFixKey++;
            }

            // The name contains the key's enum name, for example "Quick Fix F3".
            var name = string.Format("Quick Fix {0}", quickFixKey);

            var newQuickFix = manager.AddQuickFix(name, quickFixKey, ModifierKeys.None);
            QuickFixes.Add(new QuickFixViewModel(newQuickFix, DialogButtons.None));
            SelectedItem = QuickFixes.LastOrDefault();
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }
    }
}
