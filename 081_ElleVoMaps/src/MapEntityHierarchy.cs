/*
 * Builds a display tree of map entities. Each node wraps one MapEntity, and its children go into a
 * plain list that is exposed, on the first read of Children, as a copy sorted by Name. Name
 * prefers the entity's UniqueName and otherwise falls back to a locally set string.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps
{
    public class MapEntityHierarchy : BindableObject
    {
        private List<MapEntityHierarchy> children;
        private readonly System.Lazy<ObservableCollection<MapEntityHierarchy>> lazyObservableChildren;
        private string name;

        public static MapEntityHierarchy None = new MapEntityHierarchy(MapEntity.None);

        public MapEntityHierarchy(MapEntity mapEntity)
        {
            MapEntity = mapEntity;
            // The Lazy builds the sorted collection once and never rebuilds it. Children added
            // after the first read do not appear in it, and a read before any child exists caches
            // null. ChildCount and FindFirstSelectableChild still use the live list.
            lazyObservableChildren =
                new System.Lazy<ObservableCollection<MapEntityHierarchy>>(() => CreateSortedChildren());
        }

        public MapEntity MapEntity { get; }
        public MapEntityHierarchy Parent { get; set; }

        public ObservableCollection<MapEntityHierarchy> Children
        {
            get { return lazyObservableChildren.Value; }
        }

        public System.Guid? Id => MapEntity?.UniqueName?.Id;

        public string Name
        {
            get
            {
                if (MapEntity?.UniqueName == null)
                    return name;
                return MapEntity.UniqueName.Name;
            }
            set { name = value; }
        }

        /// <summary>
        /// True for any non-null entity, MapEntity.None included.
        /// </summary>
        public bool IsSelectable => MapEntity != null;

        public int ChildCount => children?.Count ?? 0;

        private ObservableCollection<MapEntityHierarchy> CreateSortedChildren()
        {
            if (children == null)
                return null;
            return new ObservableCollection<MapEntityHierarchy>(children.OrderBy(i => i.Name));
        }

        public void AddChild(MapEntityHierarchy item)
        {
            // Sets the parent link but does not remove the item from an earlier parent's list.
            item.Parent = this;
            if (children == null)
                children = new List<MapEntityHierarchy>();
            children.Add(item);
        }

        public MapEntityHierarchy FindFirstSelectableChild()
        {
            return children?.FirstOrDefault(i => i.IsSelectable);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
