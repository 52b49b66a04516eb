/*
 * Holds child map layers in an observable collection, with lookups by name or Id that scan the
 * list and return the first match or null. It can write every layer to XML as MapLayer elements
 * under one element of a given name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ElleVo.Maps
{
    public class MapLayerCollection : ObservableCollection<MapLayer>
    { 
        public MapLayer this[string name] => this.FirstOrDefault(l => l.LayerName == name);
        public MapLayer this[Guid id] => this.FirstOrDefault(l => l.Id == id);

        public IEnumerable<MapLayer> FindName(Regex pattern)
        {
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

        internal void ThrowIfLayerNameIsDuplicated(MapLayer layer, string layerName)
        {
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

        /// <summary>
        /// Adding goes straight to the base, so no name check runs here, unlike the entity-layer
        /// collection.
        /// </summary>
        protected override void InsertItem(int index, MapLayer item)
        {
            base.InsertItem(index, item);
        }

        public XElement ToXElement(XName name)
        {
            // Each layer writes its own subtree through MapLayer.ToXElement, so the result nests
            // as deep as the layer tree.
            var element = new XElement(name);
            foreach (var mapLayer in this)
            {
                var layerElement = mapLayer.ToXElement("MapLayer");
                if (layerElement != null)
                {
                    element.Add(layerElement);
                }
            }
            return element;
        }
    }
}
