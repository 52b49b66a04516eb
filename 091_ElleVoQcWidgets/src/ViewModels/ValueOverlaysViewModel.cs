/*
 * Edits an ordered list of value overlay configurations through bindable add, remove, move-up and
 * move-down commands. The collection given to the constructor is used as it is, so every change
 * lands directly in the caller's collection and raises its change notifications. Each command is
 * created on first access and then reused, and the remove and move commands take the selected
 * overlay as their parameter.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.QcWidgets.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.QcWidgets.ViewModels
{
    internal class ValueOverlaysViewModel : BindableObject
    {
        public ValueOverlaysViewModel(ObservableCollection<ValueOverlayConfig> valueOverlays)
        {
            ValueOverlays = valueOverlays;
        }

        public ObservableCollection<ValueOverlayConfig> ValueOverlays { get; }

        private RelayCommand addValueOverlayCommand;
        public ICommand AddValueOverlayCommand
        {
            // The parameter is ignored; each add appends a new overlay with a fresh Guid to the
            // end of the list.
            get => addValueOverlayCommand ?? (addValueOverlayCommand = new RelayCommand(param => AddValueOverlay()));
        }

        private void AddValueOverlay()
        {
            ValueOverlays.Add(new ValueOverlayConfig(Guid.NewGuid()));
        }

        private RelayCommand removeValueOverlayCommand;
        public ICommand RemoveValueOverlayCommand
        {
            get => removeValueOverlayCommand ?? (removeValueOverlayCommand = new RelayCommand(
                param => RemoveValueOverlay(param as ValueOverlayConfig),
                param => CanRemoveValueOverlay(param as ValueOverlayConfig)));
        }

        protected void RemoveValueOverlay(ValueOverlayConfig item)
        {
            // Removing an item that is not in the list leaves the list unchanged.
            ValueOverlays.Remove(item);
        }

        protected bool CanRemoveValueOverlay(ValueOverlayConfig item)
        {
            return item != null;
        }

        private RelayCommand moveUpCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                if (moveUpCommand == null)
                {
                    moveUpCommand = new RelayCommand(
                        param => MoveUp(param as ValueOverlayConfig),
                        param => CanMoveUp(param as ValueOverlayConfig));
                }
                return moveUpCommand;
            }
        }

        protected void MoveUp(ValueOverlayConfig item)
        {
            if (item != null)
            {
                var idx = ValueOverlays.IndexOf(item);
                // Index 0 is already at the top, and an item not in the list gives −1, so neither
                // one moves.
                if (idx > 0)
                {
                    ValueOverlays.Move(idx, idx - 1);
                }
            }
        }

        protected bool CanMoveUp(ValueOverlayConfig item)
        {
            // An empty list has nothing to move.
            if (!ValueOverlays.Any())
            {
                return false;
            }

            return (item != null) && (ValueOverlays.IndexOf(item) != 0);
        }

        private RelayCommand moveDownCommand;
        public ICommand MoveDownCommand
        {
            get
            {
                if (moveDownCommand == null)
                {
                    moveDownCommand = new RelayCommand(
                        param => MoveDown(param as ValueOverlayConfig),
                        param => CanMoveDown(param as ValueOverlayConfig));
                }
                return moveDownCommand;
            }
        }

        protected void MoveDown(ValueOverlayConfig item)
        {
            if (item != null)
            {
                var idx = ValueOverlays.IndexOf(item);
                // Example: in [A, B, C], moving B finds index 1, which is below 2, so Move(1, 2)
                // gives [A, C, B]; the last item stays where it is.
                if (idx < (ValueOverlays.Count - 1))
                {
                    ValueOverlays.Move(idx, idx + 1);
                }
            }
        }

        protected bool CanMoveDown(ValueOverlayConfig item)
        {
            // The emptiness check is needed because Last() throws on an empty sequence.
            if (!ValueOverlays.Any())
            {
                return false;
            }

            return (item != null) && (ValueOverlays.Last() != item);
        }
    }
}
