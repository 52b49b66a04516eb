/*
 * Edits the ordered list of condition results that belongs to a RealTimeAlarm. It keeps one child
 * view model per result and implements add, remove, move up and move down for the shared button
 * view models. Child edits stay buffered in each child, and list edits are tracked by listChanged
 * until SaveChanges or RevertChanges. Saving rebuilds the alarm's condition list in UI order.
 * Reverting drops the locally added items, restores the removed ones and re-sorts by sequence
 * number. Add, remove and configure require supervisor rights, and moves require a selection that
 * can move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ElleVo.Alarm.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Services;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.Alarm.ViewModels
{
    internal class ConditionResultsViewModel : SaveableScreen, IAddRemove, IMoveUpDown
    {
        private readonly RealTimeAlarm realTimeAlarm;
        /// <summary>
        /// A source-name supplier handed on unchanged to every child view model created here.
        /// </summary>
        private Func<IEnumerable<string>> sources;
        private ConditionResultViewModel selectedConditionResultViewModel;
        private bool listChanged; //true if a condition result was added or removed

        public ConditionResultsViewModel(RealTimeAlarm realTimeAlarm, Func<IEnumerable<string>> sources)
            : base(DialogButtons.Save | DialogButtons.Cancel)
        {
            this.realTimeAlarm = realTimeAlarm;
            this.sources = sources;

            ConditionResultVMs = new AddRangeObservableCollection<ConditionResultViewModel>();
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            MoveUpDownButtonsViewModel = new MoveUpDownButtonsViewModel(MoveUpDownButtons.MoveUp | MoveUpDownButtons.MoveDown, this);

            // Forces the constructor's RevertChanges into HandleListChangedRevert. The empty
            // collection then receives a child for every condition result on the alarm, sorted by
            // sequence number.
            listChanged = true;
            RevertChanges();
        }

        /// <summary>
        /// Read-only only when the parent is a read-only RealTimeAlarmViewModel. An orphaned
        /// instance counts as editable.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                var alarmVM = Parent as RealTimeAlarmViewModel;
                return (alarmVM != null) && alarmVM.IsReadOnly;
            }
        }

        public AddRangeObservableCollection<ConditionResultViewModel> ConditionResultVMs { get; }

        public ConditionResultViewModel SelectedConditionResultViewModel
        {
            get { return selectedConditionResultViewModel; }
            set
            {
                selectedConditionResultViewModel = value;
                NotifyOfPropertyChange(() => SelectedConditionResultViewModel);
            }
        }

        private void HandleListChangedSave()
        {
            //clear out old condition results because we want to preserve the order that saved in the UI
            realTimeAlarm.AlarmConditions.Clear();
            // Results are added in the current UI order, and then the alarm re-sorts itself by
            // sequence number.
            realTimeAlarm.AddConditionResults(ConditionResultVMs.Select(s => s.ConditionResult));

            listChanged = false;
            realTimeAlarm.UpdateOrderToMatchSequences();
        }

        private void HandleListChangedRevert()
        {
            //remove the condition results that were added
            var remainingFromUi = ConditionResultVMs.Select(s => s.ConditionResult);
            // Worked on a snapshot array because the collection is modified inside the loop.
            var itemsAdded = SaveListHelpers<ConditionResult>.ItemsAddedToLocal(realTimeAlarm.ConditionResults, remainingFromUi).ToArray();
            foreach (var item in itemsAdded)
            {
                var vmToRemove = ConditionResultVMs.FirstOrDefault(s => s.ConditionResult == item);
                if (vmToRemove != null)
                {
                    ConditionResultVMs.Remove(vmToRemove);
                }
            }

            //add back in any condition results that were removed
            var itemsRemoved = SaveListHelpers<ConditionResult>.ItemRemovedFromLocal(realTimeAlarm.ConditionResults, ConditionResultVMs.Select(s => s.ConditionResult));

            ConditionResultVMs.AddRange(itemsRemoved.Select(s =>
            {
                return new ConditionResultViewModel(s, sources);
            }));

            // Ties each child's activation and deactivation to this screen, including children
            // that were already in the list.
            ConditionResultVMs.ForEach(s => { s.ActivateWith(this); s.DeactivateWith(this); });

            listChanged = false;
            UpdateOrderToMatchSequences();
        }

        /// <summary>
        /// Returns -1 when nothing is selected. NextIndexAfterSelected and IndexPreviousToSelected
        /// also return -1 at the list's end or start, so a caller can detect that no move is
        /// possible.
        /// </summary>
        private int IndexOfSelected()
        {
            if (SelectedConditionResultViewModel == null)
            {
                return -1;
            }

            return ConditionResultVMs.IndexOf(SelectedConditionResultViewModel);
        }

        private int NextIndexAfterSelected()
        {
            if (SelectedConditionResultViewModel == null)
            {
                return -1;
            }

            if (IsAtEndOfList(SelectedConditionResultViewModel))
            {
                return -1;
            }

            return IndexOfSelected() + 1;
        }

        private int IndexPreviousToSelected()
        {
            if (SelectedConditionResultViewModel == null)
            {
                return -1;
            }

            if (IsAtBeginningOfList(SelectedConditionResultViewModel))
            {
                return -1;
            }

            return IndexOfSelected() - 1;
        }

        private bool IsAtBeginningOfList(ConditionResultViewModel vm)
        {
            if (!ConditionResultVMs.Any())
            {
                return false;
            }

            return ConditionResultVMs.First() == vm;
        }

        private bool IsAtEndOfList(ConditionResultViewModel vm)
        {
            if (!ConditionResultVMs.Any())
            {
                return false;
            }

            return ConditionResultVMs.Last() == vm;
        }

        private void UpdateSequencesToMatchOrder()
        {
            SequencingService.Resequence(ConditionResultVMs);
        }

        /// <summary>
        /// Restores the selection by position, not by item. If index 2 was selected, whichever item
        /// sorts to index 2 becomes selected.
        /// </summary>
        private void UpdateOrderToMatchSequences()
        {
            var selectedIndex = IndexOfSelected();
            var sorted = ConditionResultVMs.OrderBy(s => s.SequenceNumber).ToList();
            ConditionResultVMs.Reset(sorted);
            SelectItemAtIndex(selectedIndex);
        }

        /// <summary>
        /// Any index outside 0 to Count-1, including -1, leaves the selection unchanged.
        /// </summary>
        private void SelectItemAtIndex(int index)
        {
            if (!ConditionResultVMs.Any())
            {
                return;
            }

            if (index < 0)
            {
                return;
            }

            if (index >= ConditionResultVMs.Count)
            {
                return;
            }

            SelectedConditionResultViewModel = ConditionResultVMs.ElementAt(index);
        }

        private ICommand configureCommand;
        /// <summary>
        /// Created once on first access. CanExecute requires both a selection and supervisor
        /// rights.
        /// </summary>
        public ICommand ConfigureCommand
        {
            get
            {
                if (configureCommand == null)
                {
                    configureCommand = new RelayCommand(param => Configure(),
                        param => CanConfigure());
                }
                return configureCommand;
            }
        }

        private void Configure()
        {
            DialogHelper.ShowDialog(SelectedConditionResultViewModel, null,
                new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
            // Raised after the dialog closes, whatever happened in the dialog.
            realTimeAlarm.NotifyConfigChanged();
        }

        public bool CanConfigure()
        {
            return SelectedConditionResultViewModel != null && HasPrivileges();
        }

        public override bool HasChanges()
        {
            foreach (var s in ConditionResultVMs)
            {
                if (s.HasChanges())
                {
                    return true;
                }
            }

            return listChanged;
        }

        /// <summary>
        /// Saves only the children that report changes, but the list is always rebuilt, even when
        /// listChanged is false.
        /// </summary>
        public override void SaveChanges()
        {
            foreach (var s in ConditionResultVMs)
            {
                if (s.HasChanges())
                {
                    s.SaveChanges();
                }
            }

            HandleListChangedSave();
        }

        /// <summary>
        /// Sealed, so the call from the constructor always runs this body. The list part runs only
        /// after an add, remove or move, or on the first call from the constructor.
        /// </summary>
        public sealed override void RevertChanges()
        {
            foreach (var s in ConditionResultVMs)
            {
                if (s.HasChanges())
                {
                    s.RevertChanges();
                }
            }

            if (listChanged)
            {
                HandleListChangedRevert();
            }
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        private bool HasPrivileges()
        {
            return ElleVo.Common.Security.IsSupervisor;
        }

        public bool CanRemove()
        {
            return HasPrivileges() && SelectedConditionResultViewModel != null;
        }

        public void Remove()
        {
            if (!ConfirmRemove())
            {
                return;
            }

            // Only the UI list changes here. The alarm itself is updated on save.
            ConditionResultVMs.Remove(SelectedConditionResultViewModel);
            listChanged = true;
        }

        private bool ConfirmRemove()
        {
            return ElleVo.Framework.MessageBox.Show($"Are you sure you wish to remove this alarm condition from the list?",
                "Confirm", ElleVo.Framework.MessageBoxButton.YesNo, ElleVo.Framework.MessageBoxImage.Exclamation) == ElleVo.Framework.MessageBoxResult.Yes;
        }

        public bool CanAdd()
        {
            return HasPrivileges();
        }

        public void Add()
        {
            // One more than the highest existing number, or 1 for an empty list. For example,
            // sequence numbers 1, 3 and 4 give 5.
            int seq = GetNextSequenceNumber();
            var conditionResultVM = new ConditionResultViewModel(
                new ConditionResult(new UniqueName(Guid.NewGuid(), "--", "--")),
                sources)
            {SequenceNumber = seq};

            // The new child is added to the list once the dialog returns.
            DialogHelper.ShowDialog(conditionResultVM, null, null);

            ConditionResultVMs.Add(conditionResultVM);
            listChanged = true;
        }

        private int GetNextSequenceNumber()
        {
            if (!ConditionResultVMs.Any())
            {
                return 1;
            }

            return ConditionResultVMs.Max(s => s.SequenceNumber) + 1;
        }

        public bool CanMoveUp()
        {
            return SelectedConditionResultViewModel != null && !IsAtBeginningOfList(SelectedConditionResultViewModel);
        }

        /// <summary>
        /// The target index is captured before the move, so it can be reselected afterwards. For
        /// example, a selection at index 2 moves to index 1 and stays selected there. CanMoveUp
        /// guards the case where the target would be -1.
        /// </summary>
        public void MoveUp()
        {
            var selectedIndex = IndexPreviousToSelected();
            ConditionResultVMs.Move(IndexOfSelected(), IndexPreviousToSelected());
            listChanged = true;
            // Sequence numbers are renumbered from the new order, so a later sort or save keeps
            // this position.
            UpdateSequencesToMatchOrder();
            SelectItemAtIndex(selectedIndex);
        }

        public bool CanMoveDown()
        {
            return SelectedConditionResultViewModel != null && !IsAtEndOfList(SelectedConditionResultViewModel);
        }

        /// <summary>
        /// Mirrors MoveUp in the other direction. A selection at index 1 moves to index 2 and is
        /// reselected there.
        /// </summary>
        public void MoveDown()
        {
            var selectedIndex = NextIndexAfterSelected();
            ConditionResultVMs.Move(IndexOfSelected(), NextIndexAfterSelected());
            listChanged = true;
            UpdateSequencesToMatchOrder();
            SelectItemAtIndex(selectedIndex);
        }
        public MoveUpDownButtonsViewModel MoveUpDownButtonsViewModel { get; set; }
    }
}
