/*
 * Wraps a LayerInfo hierarchy in a tree of view models with tri-state check boxes. The constructor
 * builds one child view model for each child layer, recursively, and copies each layer's
 * IsSelected. Setting IsChecked writes the value to the model, pushes a definite value down to the
 * children and recomputes the parent from its children. A per-node reentrancy flag stops these
 * cascades from echoing back, and changes anywhere below a node are re-raised by it as
 * ChildSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.ViewModel;
using ElleVo.Gis.Wms.Models;
using ElleVo.ResourceLibrary.Fonts;
using Caliburn.Micro;

namespace ElleVo.Gis.Wms.ViewModels
{
    internal class LayerInfoTreeViewModel : BindableObject
    {
        private readonly LayerInfo _item;
        private readonly BindableCollection<LayerInfoTreeViewModel> _children;
        private bool? _isChecked;
        /// <summary>
        /// Set while this node's IsChecked setter is running, so any nested assignment to the same
        /// node is ignored.
        /// </summary>
        private bool _reentrancyCheck;

        
        public LayerInfoTreeViewModel(LayerInfo item)
        {
            _item = item;
            _isChecked = false;
            IsEnabled = true;
            _children = new BindableCollection<LayerInfoTreeViewModel>();
            // UpdateFromModel replaces the false set above with Item.IsSelected and builds the
            // whole subtree below this node.
            UpdateFromModel();
        }

        private void UpdateFromModel()
        {
            _isChecked = Item.IsSelected;

            _children.Clear();
            foreach (var layer in _item.ChildLayers)
            {
                var vm = new LayerInfoTreeViewModel(layer) { Parent = this };
                // A child's IsChecked change, and any deeper change passed up through
                // ChildSelectionChanged, is raised again from this node, so a handler on the root
                // hears about changes anywhere in the tree.
                vm.PropertyChanged += OnChildPropertyChanged;
                vm.ChildSelectionChanged += OnChildSelectionChanged;
                _children.Add(vm);
            }

        }
        public event EventHandler ChildSelectionChanged;
        private void NotifyChildSelectionChanged()
        {
            ChildSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnChildPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsChecked")
                return;

            NotifyChildSelectionChanged();
        }
        private void OnChildSelectionChanged(object sender, EventArgs e)
        {
            NotifyChildSelectionChanged();
        }


        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_item.Title))
                    return _item.Title;
                return _item.Name;
            }
        }

        
        public LayerInfo Item => _item;
        public LayerInfoTreeViewModel Parent { get; protected set; }

        public IObservableCollection<LayerInfoTreeViewModel> Children => _children;

        public bool IsEnabled { get; set; }

        /// <summary>
        /// An indeterminate (null) state counts as not selected.
        /// </summary>
        public bool IsSelected => _isChecked.GetValueOrDefault();

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value) return;
                // Stops the loop in which a child recomputes its parent while that parent is the
                // node pushing state down to it.
                if (_reentrancyCheck) return;
                _reentrancyCheck = true;

                _isChecked = value;
                // An indeterminate value is stored in the model as false.
                _item.IsSelected = _isChecked.GetValueOrDefault();

                // Example: a parent has children A and B, and only A is checked. The parent
                // computes null, and its setter leaves both children unchanged. If B is checked
                // next, the parent computes true and pushes true down. A and B already hold true,
                // so neither setter does anything more.
                UpdateCheckState();
                RaisePropertyChanged("IsChecked");
                _reentrancyCheck = false;
            }

        }

        private void UpdateCheckState()
        {
            if (_children.Count != 0)
            {
                UpdateChildrenCheckState();
            }

            if (Parent != null)
            {
                var state = Parent.DetermineCheckState();
                Parent.IsChecked = state;
            }
        }

        private void UpdateChildrenCheckState ()
        {
            foreach (var child in Children)
            {
                // Only true or false is pushed down, so a node that becomes indeterminate leaves
                // its children's states as they are.
                if (IsChecked.HasValue)
                    child.IsChecked = IsChecked;
            }
        }
        
        /// <summary>
        /// With children, the result depends only on their current IsChecked values; this node's
        /// own stored state is ignored.
        /// </summary>
        private bool? DetermineCheckState()
        {
            // if no childrem return our check state
            if (_children.Count == 0) return IsChecked;

            // if all children are checked then we are checked
            if (_children.Count(x => x.IsChecked == true) == _children.Count)
                return true;

            // if all our children are false then we are false
            if (_children.Count(x => x.IsChecked == false) == _children.Count)
                return false;

            // otherwise we are indeterminate
            return null;

        }


    }
}
