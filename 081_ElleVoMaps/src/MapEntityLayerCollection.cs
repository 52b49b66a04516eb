/*
 * Holds entity layers in an observable collection and enforces unique names on insertion. Lookups
 * by name or Id scan the list and return the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElleVo.Maps
{
    public class MapEntityLayerCollection : ObservableCollection<MapEntityLayer>
    { 
        public MapEntityLayer this[string name] => this.FirstOrDefault(l => l.LayerName == name);

        public MapEntityLayer this[Guid id] => this.FirstOrDefault(l => l.Id == id);

        public IEnumerable<MapEntityLayer> FindName(Regex pattern)
        {
            // A null pattern yields nothing; matches are produced lazily in collection order.
            if (pattern != null)
            {
                foreach (var layerInfo in this)
                {
                    if (pattern.IsMatch(layerInfo.LayerName))
                    {
                        yield return layerInfo;
                    }
                }
            }
        }

        internal void ThrowIfLayerNameIsDuplicated(MapEntityLayer layer, string layerName)
        {
            // Null or empty names are never checked. Finding the same instance under that name is
            // allowed, so a layer can be checked against its own current name.
            if (!string.IsNullOrEmpty(layerName))
            {
                var l = this[layerName];
                if (l != null && l != layer)
                {
                    throw new ArgumentException(
                        $"A layer with the same name - '{layerName}', has already been added.");
                }
            }
        }

        protected override void InsertItem(int index, MapEntityLayer item)
        {
            ThrowIfLayerNameIsDuplicated(item, item.LayerName);
            base.InsertItem(index, item);
        }        
    }
}
