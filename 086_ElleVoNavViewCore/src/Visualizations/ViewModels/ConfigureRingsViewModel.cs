/*
 * Edits rings on a working RingSet built from the model, so changes reach the model only on
 * SaveChanges. Rings wraps the working set's rings, and Add and Remove change both Rings and the
 * working set together. SaveChanges first raises any negative radius to Length.Empty, then copies
 * the working set into the model with UpdateFrom. RevertChanges copies the model back into the
 * working set and rebuilds Rings. HasChanges compares the two sets with Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public class ConfigureRingsViewModel : SaveableScreen, IAddRemove
    {
        private readonly RingSet model;
        private RingSet local;

        public ConfigureRingsViewModel(RingSet ringSet) : base(DialogButtons.OkCancel)
        {
            model = ringSet;
            local = new RingSet(ringSet);

            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            AddRemoveButtonsViewModel.AddToolTipTitle = LocalizedResources.Strings.AddRingToolTipTitle;
            AddRemoveButtonsViewModel.AddToolTipContent = LocalizedResources.Strings.AddRingToolTipContent;
            AddRemoveButtonsViewModel.RemoveToolTipTitle = LocalizedResources.Strings.RemoveRingToolTipTitle;
            AddRemoveButtonsViewModel.RemoveToolTipContent = LocalizedResources.Strings.RemoveRingToolTipContent;

            Rings = new BindableCollection<RingViewModel>();
            foreach (var ring in local.Rings)
            {
                Rings.Add(new RingViewModel(ring));
            }
        }

        public BindableCollection<RingViewModel> Rings { get; set; }

        private RingViewModel selectedRing;
        public RingViewModel SelectedRing
        {
            get { return selectedRing; }
            set
            {
                selectedRing = value;
                NotifyOfPropertyChange(nameof(SelectedRing));
            }
        }

        private void ValidateRings()
        {
            // The clamp runs only on save, so a negative radius stays visible while editing. For
            // example, a radius entered as -3 is stored as Length.Empty once OK is pressed.
            foreach (var r in Rings)
            {
                // The clamp edits r.Ring, the working set's own ring objects, which are what
                // UpdateFrom reads next.
                if (r.Ring.Radius < Length.Empty)
                {
                    r.Ring.Radius = Length.Empty;
                }
            }
        }

        public override void SaveChanges()
        {
            ValidateRings();

            model.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(model);

            // Rings is rebuilt so each view model wraps the rings the working set holds after the
            // revert.
            Rings.Clear();
            foreach (var ring in local.Rings)
            {
                Rings.Add(new RingViewModel(ring));
            }
        }

        public override bool HasChanges()
        {
            return !local.Equals(model);
        }

        public bool CanRemove()
        {
            return SelectedRing != null;
        }

        public void Remove()
        {
            // The removal goes through the dispatcher at background priority and reads
            // SelectedRing only when the action runs.
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                if (SelectedRing != null)
                {
                    Remove(SelectedRing);
                }
            },
            System.Windows.Threading.DispatcherPriority.Background);
        }

        private void Remove(RingViewModel ringViewModel)
        {
            // Only the removal of the selected ring moves the selection. It moves to the ring now
            // at the same index, or to the new last ring. For example, removing index 2 of three
            // selects index 1, and removing the only ring clears the selection.
            int selectIndex = -1;
            if (ringViewModel == SelectedRing)
            {
                selectIndex = Rings.IndexOf(ringViewModel);
            }
            Rings.Remove(ringViewModel);
            local.Rings.Remove(ringViewModel.Ring);
            if (selectIndex != -1)
            {
                if (selectIndex >= Rings.Count)
                {
                    selectIndex = Rings.Count - 1;
                }
                SelectedRing = selectIndex >= 0 ? Rings[selectIndex] : null;
            }
        }

        public bool CanAdd()
        {
            // Adding is allowed only while the count is below Ring.MaxRings.
            return Rings.Count < Ring.MaxRings;
        }

        public void Add()
        {
            var newRing = new Ring();
            if (Rings.Any())
            {
                // The new radius is double the largest existing radius, and the colour comes from
                // the last ring in the list. With no rings, both keep the Ring defaults.
                newRing.Radius = Rings.OrderByDescending(s => s.Radius).First().Ring.Radius.Multiply(2);
                newRing.Color = Rings.Last().Color;
            }

            Application.Current.Dispatcher.InvokeIfRequired(
                    () =>
                    {
                        // Both lists are updated in the same dispatcher action, so the view models
                        // and the working set stay in step.
                        Rings.Add(new RingViewModel(newRing));
                        local.Rings.Add(newRing);
                    },
                    System.Windows.Threading.DispatcherPriority.Background);
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }
    }
}
