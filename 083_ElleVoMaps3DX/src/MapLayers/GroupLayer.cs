using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ElleVo.Maps3DX.Core;
using HelixToolkit.Wpf.SharpDX;

namespace ElleVo.Maps3DX.MapLayers
{
    /// <summary>
    /// A layer that has an ObservableCollection of child layers.
    /// - contains a mix of <see cref="DataLayer"/>s and GroupLayers.
    /// </summary>
    public class GroupLayer : ReadOnlyObservableCollection<IMapLayer>, IMapLayer, INotifyPropertyChanged, IDisposable
    {
        private GroupLayer(string name, Guid id, MapControlModel mapControl, GroupLayer parentLayer, Dictionary<Guid, (bool? isVisible, bool? showLabels)> config = null) : base(new ObservableCollection<IMapLayer>())
        {
            this.name = name;
            Id = id;
            Map = mapControl;
            ParentLayer = parentLayer;
            // These assignments read the fields' own initializers, so a new group always starts
            // visible with labels hidden; config is not applied here.
            isVisible = isVisible ?? true;
            showLabels = showLabels ?? false;
        }

        // parentLayer can be the map control for top level layers
        public GroupLayer(string name, Guid id, GroupLayer parentLayer, Dictionary<Guid, (bool? isVisible, bool? showLabels)> config = null) : this(name, id, parentLayer.Map, parentLayer, config)
        {
        }

        private bool inProcessOfUpdatingChildVisibility;
        private bool inProcessOfUpdatingChildShowLabels;

        // normally one child can only be under one group layer
        // but top level layers can live under both map and the top level layer so we created one that allows this
        internal GroupLayer(MapControlModel mapControl, Dictionary<Guid, (bool? isVisible, bool? showLabels)> config = null) : this("Layers", topLevelGuid, mapControl, null, config)
        {
        }

        // for any form of serialization must have public setter
        public Guid Id { get; set; }
        public MapControlModel Map { get;  }
        public GroupLayer ParentLayer { get;  }

        private string name;
        public string Name { get { return name; } set { SetProperty(ref name, value); } }


        private bool? isVisible = true;
        public bool? IsVisible
        {
            get { return isVisible; }
            set
            {
                // A null (mixed) value can't be assigned from outside; it is stored as true and
                // pushed down to every child. Null is only set internally by
                // UpdateGroupLayerVisibility.
                if (!SetProperty(ref isVisible, value ?? true)) return;

                // While children are being set, their change events must not make this group
                // recompute its own state mid-loop and flip to mixed.
                inProcessOfUpdatingChildVisibility = true;
                try
                {
                    // set all children
                    foreach (var child in this.OfType<GroupLayer>())
                    {
                        child.IsVisible = isVisible ?? true;
                    }
                    foreach (var child in this.OfType<DataLayer>())
                    {
                        child.IsVisible = isVisible ?? true;
                    }
                }
                finally
                {
                    inProcessOfUpdatingChildVisibility = false;
                }
               
            }
        }

        private bool? showLabels = false;
        public bool? ShowLabels
        {
            get { return showLabels; }
            set
            {
                // A null request turns labels on for the whole subtree; mixed is only ever
                // computed from the children.
                if (!SetProperty(ref showLabels, value ?? true)) return;

                // Guards against children feeding back into UpdateGroupLayerShowLabels while this
                // loop is still setting them.
                inProcessOfUpdatingChildShowLabels = true;
                try
                {
                    // set all children
                    foreach (var child in this.OfType<GroupLayer>())
                    {
                        child.ShowLabels = showLabels ?? true;
                    }
                    foreach (var child in this.OfType<DataLayer>())
                    {
                        child.ShowLabels = showLabels ?? true;
                    }
                }
                finally
                {
                    inProcessOfUpdatingChildShowLabels = false;
                }
            }
        }

       
        public bool IsGroupLayer => true;

        private bool isSelected;
        /// <summary>
        /// Selection is reported to the map only on an actual change, so setting the same value
        /// twice does not notify it again.
        /// </summary>
        public bool IsSelected { get { return isSelected; } set { if (!SetProperty(ref isSelected, value)) return; Map.HandleLayerSelectionStateChanged(this); } }

        #region Bounding Box        
        // note, this won't scale well..maybe we need to have a group layer extent that is each child's extent
        // then the child can only update its own and we aggregate up. esp when something is added or moved
        // this is going to be hit up hard by the rows scrolling code.
        // ultimately the best thing is to store extent locally in the base as well and then only update it based on layer action, i.e. add,remove,move
        public BoundingBox GetExtent()
        {
            // Children with no extent, including empty groups, are ignored; if none remain, the
            // group itself is undefined.
            var extents = this.Select(c => c.GetExtent()).Where(e => !e.IsUndefined).ToArray();
            if (!extents.Any())
                return BoundingBox.Undefined;

            var minX = extents.Min(e => e.MinX);
            var minY = extents.Min(e => e.MinY);
            var minZ = extents.Min(e => e.MinZ);

            // Constructor order is min and max per axis, e.g. children spanning X 0..5 and 3..9
            // give X 0..9.
            return new BoundingBox(minX, extents.Max(e => e.MaxX), minY, extents.Max(e => e.MaxY), minZ, extents.Max(e => e.MaxZ));
        }
        #endregion

        #region IMenuProvider
        /// <summary>
        /// A null mapData means a group layer is created; config only supplies per-id visibility
        /// and labels for data layers.
        /// </summary>
        private IMapLayer AddChildLayer(Guid id, string childLayerName, Element3D mapData, IMenuProvider menuProvider = null, DataLayerLabelInfo labelInfo = null, Dictionary<Guid, (bool? isVisible, bool? showLabels)> config = null)
        {
            if (!IsGroupLayer)
                throw new ArgumentException("Not a group layer");

            IMapLayer toAdd;

            if (mapData==null) 
                toAdd = new GroupLayer(childLayerName, id, this, config);
            else 
            {
                if (config!=null && config.TryGetValue(id, out var c))
                    toAdd = new DataLayer(id, childLayerName, this, mapData, menuProvider, labelInfo, c.isVisible, c.showLabels);
                else
                    toAdd = new DataLayer(id, childLayerName, this, mapData, menuProvider, labelInfo);
            }
            
            // find the index of the last ocurrence in this layers items
            // that is less than the new variable.
            // if the new variable is not less than one of the vars
            // then add into the position 0
            var index = this.Items.Count(l => string.Compare(l.Name, childLayerName, StringComparison.InvariantCulture) < 0);
            
            ((ObservableCollection<IMapLayer>)Items).Insert(index, toAdd);
            // Subscribe after insertion so later child changes keep the group's mixed state and
            // sort order current.
            toAdd.PropertyChanged += ChildLayerOnPropertyChanged;
            // The new child can turn a uniform group into a mixed one, so both states are
            // recomputed.
            UpdateGroupLayerVisibility();
            UpdateGroupLayerShowLabels();

            // Layers that need background level-of-detail processing tell the map control to
            // schedule it.
            if (mapData is ILodControl3DX lmdata && lmdata.RequiresBackgroundDataProcessing)
                Map.MapControl.SetLodControlsBackgroundUpdateNeeded();

            return toAdd;
        }

        internal void RemoveChildLayer(IMapLayer childLayer)
        {
            var index = Items.IndexOf(childLayer);

            if (index < 0) return;

            // Unsubscribe before disposing, otherwise the child's dispose could re-enter this
            // group through its events.
            Items.RemoveAt(index);
            childLayer.PropertyChanged -= ChildLayerOnPropertyChanged;
            childLayer.Dispose();
            // Only visibility is recomputed here; the label state can stay stale after a removal.
            UpdateGroupLayerVisibility();
        }

        // get existing or create and add child group layer
        public GroupLayer GetOrAddChildGroupLayer(Guid id, string childLayerName)
        {
            // already have a child layer with this id, return it
            var exists = this.OfType<GroupLayer>().FirstOrDefault(s => s.Id == id);
            // Lookup is by id among group children only; the name passed in is ignored when a
            // match exists.
            if (exists != null) 
                return exists;

            return AddChildGroupLayer(id, childLayerName);
        }

        public GroupLayer AddChildGroupLayer(Guid id, string childLayerName, Dictionary<Guid, (bool? isVisible, bool? showLabels)> config = null)
        {
            var layer = (GroupLayer) AddChildLayer(id, childLayerName, null, config: config);

            // Map configuration runs on every new group, even when config was supplied.
            Map.ConfigureLayer(layer);

            return layer;
        }
        #endregion

        #region IMenuProvider
        public DataLayer AddChildDataLayer(Guid id, string childLayerName, Element3D mapData, IMenuProvider menuProvider = null, DataLayerLabelInfo labelInfo = null, Dictionary<Guid, (bool? isVisible, bool? showLabels)> config = null)
        {
            if (mapData == null)
                throw new ArgumentException("MapData cannot be null");

            var layer = (DataLayer) AddChildLayer(id, childLayerName, mapData, menuProvider, labelInfo, config);
            
            // With a config the stored visibility and labels already apply, so map defaults are
            // not applied over them.
            if (config==null)
                Map.ConfigureLayer(layer);

            return layer;
        }

        #endregion

        #region Private Helpers
        private void ChildLayerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is IMapLayer layer))
                return;

            // A null or empty property name means all properties changed, so the group state is
            // recomputed too.
            if (e.PropertyName.IsNullOrValue(nameof(IsVisible)) && !inProcessOfUpdatingChildVisibility)
            {
                UpdateGroupLayerVisibility();
            }
            if (e.PropertyName.IsNullOrValue(nameof(ShowLabels)) && !inProcessOfUpdatingChildShowLabels)
            {
                UpdateGroupLayerShowLabels();
            }
            // A rename can break the name order, so the child is moved to keep the collection
            // sorted.
            if (e.PropertyName == nameof(Name))
            {
                UpdateChildLayerIndexOnNameChange(layer);
            }
        }

        private void UpdateGroupLayerVisibility()
        {
            // An empty group cannot be mixed; it falls back to visible and keeps a true or false
            // value.
            if (!this.Any())
            {
                if (isVisible == null)
                    SetProperty(ref isVisible, true, nameof(IsVisible));
                return;
            }

            // True wins only when every child is true; a mixed child group counts as neither true
            // nor false.
            if (this.OfType<GroupLayer>().All(l => l.IsVisible == true) && this.OfType<DataLayer>().All(l => l.IsVisible))
            {
                SetProperty(ref isVisible, true, nameof(IsVisible));
                return;
            }

            if (this.OfType<GroupLayer>().All(l => l.IsVisible == false) && this.OfType<DataLayer>().All(l => l.IsVisible == false))
            {
                SetProperty(ref isVisible, false, nameof(IsVisible));
                return;
            }

            // Any mix of true, false or null children makes the group mixed.
            SetProperty(ref isVisible, null,  nameof(IsVisible));
        }

        private void UpdateGroupLayerShowLabels()
        {
            // With no children the label state is left as it is, unlike visibility.
            if (!this.Any())
            {
                return;
            }

            if (this.OfType<GroupLayer>().All(l => l.ShowLabels == true) && this.OfType<DataLayer>().All(l => l.ShowLabels))
            {
                SetProperty(ref showLabels, true, nameof(ShowLabels));
                return;
            }

            if (this.OfType<GroupLayer>().All(l => l.ShowLabels == false) && this.OfType<DataLayer>().All(l => l.ShowLabels == false))
            {
                SetProperty(ref showLabels, false, nameof(ShowLabels));
                return;
            }

            SetProperty(ref showLabels, null, nameof(ShowLabels));
        }

        private void UpdateChildLayerIndexOnNameChange(IMapLayer layer)
        {
            // find our current index
            var currentIndex = IndexOf(layer);
            // The layer may already have been removed from this group.
            if (currentIndex < 0) return;

            // store off our selected state
            var wasSelected = this[currentIndex].IsSelected;

            // figure out our new index
            var newIndex = layer.ParentLayer.Count(l => string.Compare(l.Name, layer.Name, StringComparison.InvariantCulture) < 0);

            // move us
            ((ObservableCollection<IMapLayer>) Items).Move(currentIndex, newIndex);

            // restore our selected state (sometimes you can unselect an object during renaming???)
            this[newIndex].IsSelected = wasSelected;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Guards against repeated disposal, including re-entry when the parent removes and
        /// disposes this layer.
        /// </summary>
        private bool isDisposed;

        // this is what we pass to children of (top level layers) - as they are expected to be in the map control layers
        private static Guid topLevelGuid = Guid.Parse("5D694869-6579-4413-813E-09A9341F6D3E");

        /// <summary>
        /// Returns false when unchanged so callers can skip cascading to children or notifying the
        /// map.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            return true;
        }

        /// <summary>
        /// Disposal removes this group from its parent first, then disposes a snapshot of the
        /// children, since each child removes itself from this collection while being disposed.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;

            // we can be destroyed without being removed
            ParentLayer?.RemoveChildLayer(this);

            // dispose our children
            foreach (var child in this.ToArray())
                child.Dispose();
        }
        #endregion
    }
}
