/*
 * Mirrors a layer and its child layers as a tree of tri-state check boxes that show and hide
 * layers. The constructor builds the whole tree recursively and derives each node's state from its
 * children. Setting IsChecked changes the layer's visibility, pushes the value down to the
 * children and then asks the parent to recompute from its children. A change at any node therefore
 * keeps its ancestors and descendants consistent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using ElleVo.Common.ViewModel;

using MapLayer = ElleVo.Maps.MapLayer;

namespace ElleVo.Maps.ViewModels
{
    public class MapEntityViewModel : BindableObject
    {
        public MapEntityViewModel(IMapLayer mapLayer,MapEntityViewModel parent = null)
        {
            Children = new List<MapEntityViewModel>();
            _parentViewModel = parent;
            this.mapLayer = mapLayer;
            Name = this.mapLayer.LayerName;
            isChecked = this.mapLayer.Visibility == Visibility.Visible;

            // Populate
            foreach (var child in mapLayer.ChildLayers)
                Children.Add(new MapEntityViewModel(child, this));

            // Replaces the visibility-based value for any node with children; a leaf keeps the
            // value taken from its layer's visibility.
            isChecked = DetermineCheckState();
        }

        public void Initialize()
        {
            foreach (var e in Children)
            {
                // Re-links every descendant to its parent, setting the same links the constructor
                // sets.
                e._parentViewModel = this;
                e.Initialize();
            }
        }

        public IMapLayer Entity => mapLayer;

        public List<MapEntityViewModel> Children { get; private set; }

        public ObservableCollection<MapEntityViewModel> SortedChildren => new ObservableCollection<MapEntityViewModel>(Children.OrderBy(v => v.Name));

        public string Name { get; private set; }

        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    // While this node pushes a value to its children, each child asks this node to
                    // recompute. Midway, some children are updated and some are not, which gives
                    // null. This guard drops that call so the node keeps the value being pushed.
                    if (reentrancyCheck)
                        return;
                    reentrancyCheck = true;

                    isChecked = value;
                    Visibility visible = Visibility.Visible;
                    // Only false hides the layer; true and the mixed null state both make it
                    // visible.
                    if (isChecked.HasValue && !isChecked.Value)
                    {
                        visible = Visibility.Collapsed;
                    }
                    UpdateVisibility(mapLayer, visible);
                    UpdateCheckState();

                    RaisePropertyChanged("IsChecked");
                    reentrancyCheck = false;
                }
            }
        }

        public void SetIsChecked(bool value)
        {
            // Sets the field alone, without changing visibility, updating children or parent, or
            // raising a notification.
            isChecked = value;
        }

        /// <summary>
        /// Determine this's new CheckState from this's children.
        /// Update this's new CheckState.
        /// Notify this's parent to update its CheckState.
        /// </summary>
        private void UpdateCheckState()
        {
            // check child count as the root layers have no children
            if (Children.Count != 0)
                UpdateChildrenCheckState();

            if (_parentViewModel != null)
            {
                bool? state = _parentViewModel.DetermineCheckState();
                _parentViewModel.IsChecked = state;
            }
        }

        /// <summary>
        /// Set the same CheckState as this to all this CheckableViewModel's children.
        /// </summary>
        private void UpdateChildrenCheckState()
        {
            foreach (MapEntityViewModel viewModel in Children)
            {
                // A mixed null state is never pushed down, so children keep their own states.
                if (IsChecked.HasValue)
                    viewModel.IsChecked = IsChecked;
            }
        }

        /// <summary>
        /// Determine CheckState from this's children
        /// </summary>
        private bool? DetermineCheckState()
        {
            if (Children.Count == 0)
                return IsChecked;

            // E.g. with three children, two checked and one unchecked, neither count equals 3, so
            // the result is null. A child in the null state counts toward neither total.
            int totalChecked = Children.Count(x => x.IsChecked.GetValueOrDefault());
            int totalUnchecked = Children.Count(x => x.IsChecked == false);

            if (totalChecked == Children.Count)
                return true;
            if (totalUnchecked == Children.Count)
                return false;
            return null;
        }

        private static void UpdateVisibility(IMapLayer mapLayer, Visibility visibility)
        {
            if (mapLayer != null && mapLayer.Visibility != visibility)
            {
                mapLayer.Visibility = visibility;
                mapLayer.Render();
            }
        }

        readonly IMapLayer mapLayer;
        MapEntityViewModel _parentViewModel;
        bool? isChecked;
        bool reentrancyCheck;
    }
}
