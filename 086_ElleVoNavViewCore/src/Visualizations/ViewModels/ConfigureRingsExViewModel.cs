/*
 * Edits a RingSet in place, with no save or revert step. Each Ring is wrapped in a RingViewModel
 * in Rings. Add and Remove change both Rings and RingSet.Rings inside the same action, so the two
 * lists keep the same members. The AddRemoveButtonsViewModel receives this instance as its
 * IAddRemove, with ring-specific tooltips. Both mutations are handed to the application
 * dispatcher's InvokeIfRequired at background priority.
 */
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public class ConfigureRingsExViewModel : Screen, IAddRemove
    {
        public RingSet RingSet { get; }

        public ConfigureRingsExViewModel(RingSet ringSet)
        {
            RingSet = ringSet;

            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this)
            {
                AddToolTipTitle = LocalizedResources.Strings.AddRingToolTipTitle,
                AddToolTipContent = LocalizedResources.Strings.AddRingToolTipContent,
                RemoveToolTipTitle = LocalizedResources.Strings.RemoveRingToolTipTitle,
                RemoveToolTipContent = LocalizedResources.Strings.RemoveRingToolTipContent
            };

            Rings = new BindableCollection<RingViewModel>();
            foreach (var ring in ringSet.Rings)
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

        public bool CanRemove()
        {
            return SelectedRing != null;
        }

        public void Remove()
        {
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                // SelectedRing is read inside the action when it runs, not when Remove was called.
                // A selection change in between therefore decides which ring is removed.
                if (SelectedRing != null)
                {
                    Remove(SelectedRing);
                }
            }, 
            System.Windows.Threading.DispatcherPriority.Background);
        }

        private void Remove(RingViewModel ringViewModel)
        {
            // selectIndex stays -1 when the removed ring is not the selected one, which leaves the
            // selection untouched.
            int selectIndex = -1;
            if (ringViewModel == SelectedRing)
            {
                selectIndex = Rings.IndexOf(ringViewModel);
            }
            Rings.Remove(ringViewModel);
            RingSet.Rings.Remove(ringViewModel.Ring);
            if (selectIndex != -1)
            {
                // Removing index 2 of three rings leaves two, so the selection moves to index 1.
                // Removing the only ring gives -1, and the selection is cleared to null.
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
                // The new ring gets twice the largest current radius and the colour of the last
                // ring in the list. For example, with radii 5 and 10 it gets 20. With no rings, it
                // keeps the Ring defaults.
                newRing.Radius = Rings.OrderByDescending(s => s.Radius).First().Ring.Radius.Multiply(2);
                newRing.Color = Rings.Last().Color;
            }

            Application.Current.Dispatcher.InvokeIfRequired(
                    () =>
                    {
                        Rings.Add(new RingViewModel(newRing));
                        RingSet.Rings.Add(newRing);
                    },
                    System.Windows.Threading.DispatcherPriority.Background);
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }
    }
}
