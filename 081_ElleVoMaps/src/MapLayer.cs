/*
 * Builds and drives a tree of WPF canvas layers: each MapLayer holds child MapLayers and leaf
 * MapEntityLayers, keeps each child in its own lookup collection and in Children, and forwards
 * culling, rendering, hit testing and CAD export down the tree. Create methods build a child
 * without attaching it; AddLayer and AddMapLayer attach it, pass on the current scale and make the
 * parent chain visible when the child is visible. Visibility is saved by ToXElement, and a new
 * child looks up its saved element by Id under its parent's ConfigXElement. The extension walks a
 * delimited group path, creating or reusing one layer per segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.Maps
{
    public static class MapLayerExtensions
    {
        public static MapLayer GetOrCreateGroupLayer(this MapLayer mapLayer, string group)
        {
            // A null or blank path becomes "Default". The path is split on ':', ';' and ',', and
            // only the whole string is trimmed, so "A, B" yields "A" and " B". For "A:B", A goes
            // under this layer, B under A, and B is returned.
            var names =  (string.IsNullOrWhiteSpace(group) ? "Default" : group.Trim()).Split(':', ';', ',');
            var current = mapLayer;
            foreach (var name in names)
            {
                // Each id is derived from the parent's Id and the segment name. CreateMapLayer
                // returns an existing child with that id, and AddMapLayer ignores one already
                // present, so a repeated path reuses layers whenever the derived id repeats.
                var layer = current.CreateMapLayer(name, GuidUtility.Create(current.Id, name));
                current.AddMapLayer(layer);
                current = layer;
            }
            return current;
        }
    }

    [System.Diagnostics.DebuggerDisplay("{LayerName}")]
    public class MapLayer : Canvas, IMapLayer
    {
        private static readonly Guid MapLayerNamespaceId = new Guid("AEA49E85-0FD6-4A98-9D85-972D4EDBC1C9");
        /// <summary>
        /// The constructor applies the element the map holds for this Id, so saved visibility is
        /// set before the layer is attached. CreateMapLayer may then replace it with an element
        /// found under the parent's config.
        /// </summary>
        internal MapLayer(Map map, string name, Guid id, MapLayer parentLayer = null)
        {
            Map = map;
            LayerName = name;
            Id = id;
            ParentLayer = parentLayer;
            Background = Brushes.Transparent;
            EntityLayers = new Dictionary<Guid, MapEntityLayer>();
            MapLayers = new MapLayerCollection();
            WorldRect = Rect.Empty;
            IsHitTestVisible = false;
            ZIndex = 50;

            ConfigXElement = map.FindXElementForMapLayer(id);
            FromXElement(ConfigXElement);
        }

        /// <summary>
        /// The id here depends only on a fixed namespace Guid and the name. CreateMapLayer(string)
        /// calls this without a parent, so such layers have no ParentLayer and upward walks stop at
        /// them.
        /// </summary>
        internal MapLayer(Map map, string name,  MapLayer parentLayer = null)
            : this(map, name, GuidUtility.Create(MapLayerNamespaceId, name), parentLayer)
        {
        }

        public Guid Id { get; protected set; }

        public string LayerName { get; set; }

        public int ZIndex { get; set; }

        public MapLayer ParentLayer { get; }

        public bool IsHidden { get; set; }

        private double currentScale;

        /// <summary>
        /// Set by the parent on attach and by Render(double), so Render() can redraw with the last
        /// scale.
        /// </summary>
        internal double CurrentScale
        {
            get { return currentScale; }
            set { currentScale = value; }
        }

        public Dictionary<Guid, MapEntityLayer> EntityLayers { get; protected set; }

        public IEnumerable<MapEntityLayer> MapEntityLayers
        {
            get { return EntityLayers.Values; }
        }

        public IEnumerable<IMapLayer> ChildLayers
        {
            get
            {
                foreach (var item in MapLayers)
                {
                    yield return item;
                }
                foreach (var item in MapEntityLayers)
                {
                    yield return item;
                }
            }
        }

        public Map Map { get; protected set; }

        public Rect WorldRect { get; protected set; }

        /// <summary>
        /// Builds but does not attach the layer. A saved EntityLayer element with the same Id is
        /// applied; without one, the new layer starts collapsed when this layer is not visible.
        /// </summary>
        public MapEntityLayer CreateEntityLayer(string layerName, Guid id)
        {
            var layer = new MapEntityLayer(Map, id, layerName, this);

            var element = FindXElementForMapEntityLayer(id);
            if (element != null)
            {
                layer.FromXElement(element);
            }
            else if (Visibility != Visibility.Visible)
            {
                layer.Visibility = Visibility.Collapsed;
            }
            return layer;
        }

        /// <summary>
        /// Unlike the other overload, this reads no saved config and passes no parent layer.
        /// </summary>
        public MapEntityLayerEx CreateEntityLayer(IUniqueName item)
        {
            return new MapEntityLayerEx(Map, item);
        }

        public MapEntityLayer GetOrCreateAndAddEntityLayer(string layerName, Guid id)
        {
            MapEntityLayer layer;
            if (EntityLayers.TryGetValue(id, out layer))
            {
                return layer;
            }

            layer = CreateEntityLayer(layerName, id);
            AddLayer(layer);
            return layer;
        }

        /// <summary>
        /// The new layer gets the current scale and, when the map has a window, is culled against
        /// it before it is shown. EntityLayers.Add throws on a duplicate Id before the layer
        /// reaches Children.
        /// </summary>
        public void AddLayer(MapEntityLayer layer)
        {
            layer.CurrentScale = currentScale;

            if (!Map.WindowRect.IsEmpty)
            {
                layer.Cull(Map.WindowRect);
            }

            EntityLayers.Add(layer.Id, layer);

            Children.Add(layer);
            // A visible child makes this layer and every ancestor reachable through ParentLayer
            // visible; a collapsed child changes nothing.
            if (layer.Visibility == Visibility.Visible)
            {
                EnsureMapLayerVisible();
            }
        }

        public void RemoveLayer(MapEntityLayer layer, bool shouldDispose = true)
        {
            EntityLayers.Remove(layer.Id);
            Children.Remove(layer);
            if (shouldDispose)
            {
                var disposable = layer as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        public void Clear()
        {
            // ToArray copies each collection first, because removal changes it during the loop.
            // Entity layers are disposed; child map layers are only detached, not cleared or
            // disposed.
            foreach (var mapEntityLayer in EntityLayers.Values.ToArray())
            {
                RemoveLayer(mapEntityLayer);
            }
            foreach (var mapLayer in MapLayers.ToArray())
            {
                RemoveMapLayer(mapLayer);
            }
        }

        public MapLayerCollection MapLayers { get; protected set; }

        /// <summary>
        /// Returns an existing child by name, or else a new unattached layer. A saved MapLayer
        /// element under this layer's config becomes the child's config and sets its visibility;
        /// without one, the child starts collapsed when this layer is hidden.
        /// </summary>
        public MapLayer CreateMapLayer(string layerName)
        {
            var existing = MapLayers[layerName];
            if (existing != null)
                return existing;

            var layer = new MapLayer(Map, layerName);
            var element = FindXElementForMapLayer(layer.Id);
            if (element != null)
            {
                layer.ConfigXElement = element;
                layer.FromXElement(element);
            }
            else if (Visibility != Visibility.Visible)
            {
                layer.Visibility = Visibility.Collapsed;
            }
            return layer;
        }

        /// <summary>
        /// Works like the name overload, but matches existing children by Id and records this layer
        /// as the new layer's parent.
        /// </summary>
        public MapLayer CreateMapLayer(string layerName, Guid id)
        {
            var existing = MapLayers[id];
            if (existing != null)
                return existing;

            var layer = new MapLayer(Map, layerName, id, this);

            var element = FindXElementForMapLayer(layer.Id);
            if (element != null)
            {
                layer.ConfigXElement = element;
                layer.FromXElement(element);
            }
            else if (Visibility != Visibility.Visible)
            {
                layer.Visibility = Visibility.Collapsed;
            }
            return layer;
        }

        public void AddMapLayer(MapLayer layer)
        {
            if (layer == null)
                return;

            // A null layer, or one whose Id is already a child, is ignored without error.
            if (MapLayers[layer.Id] != null)
                return;

            layer.currentScale = currentScale;

            MapLayers.Add(layer);
            Children.Add(layer);
            if (layer.Visibility == Visibility.Visible)
            {
                EnsureMapLayerVisible();
            }
        }

        private void EnsureMapLayerVisible()
        {
            for (var layer = this; layer != null; layer = layer.ParentLayer)
            {
                layer.Visibility = Visibility.Visible;
            }
        }

        public void RemoveMapLayer(MapLayer layer)
        {
            MapLayers.Remove(layer);
            Children.Remove(layer);
        }

        public void RemoveMapLayerTreeIfEmpty()
        {
            // Climbs from this layer, detaching each layer with no children from its parent, and
            // stops at the first non-empty layer or at the root. For root > A > B with B empty, B
            // leaves A, then A, now empty, leaves root.
            for (var layer = this; layer != null; layer = layer.ParentLayer)
            {
                if (layer.ChildLayers.Any())
                    break;

                if (layer.ParentLayer == null)
                    break;

                layer.ParentLayer.RemoveMapLayer(layer);
            }
        }

        public void RemoveMapLayer(Guid id)
        {
            var layerToRemove = MapLayers.FirstOrDefault(i => i.Id == id);
            if (layerToRemove != null)
            {
                RemoveMapLayer(layerToRemove);
            }
        }

        public virtual void Cull(Rect cullRect)
        {
            // Culling reaches every descendant, whatever its visibility.
            foreach (var layer in EntityLayers)
            {
                layer.Value.Cull(cullRect);
            }

            foreach (var layer in MapLayers)
            {
                layer.Cull(cullRect);
            }
        }

        public void Render(double scale)
        {
            // A non-positive scale is ignored and not stored. A hidden layer still stores the
            // scale, but its children are not re-rendered.
            if (scale > 0)
            {
                currentScale = scale;

                if (Visibility == Visibility.Visible)
                {
                    foreach (var keyValuePair in EntityLayers)
                    {
                        keyValuePair.Value.Render(scale);
                    }

                    foreach (var map in MapLayers)
                    {
                        map.Render(scale);
                    }
                }
            }
        }

        public void Render()
        {
            // If no positive scale has reached this layer yet, currentScale is 0 and this draws
            // nothing.
            Render(currentScale);
        }

        public IEnumerable<Tuple<string,Color,IEnumerable<AutoCadEntity>>> RenderToCadEntities()
        {
            // Only visible layers export. Each visible entity layer becomes one tuple named
            // parent-dash-child, such as "Roads-Lines", coloured by its DefaultBrush or blue when
            // that is null; child map layers apply the same rule recursively.
            if (Visibility == Visibility.Visible)
            {
                if (EntityLayers.Count == 0 && MapLayers.Count == 0)
                    yield break;
                foreach (var layer in EntityLayers.Values.Where(l => l.Visibility == Visibility.Visible))
                {
                    yield return Tuple.Create(LayerName+"-"+ layer.LayerName, layer.DefaultBrush?.Color ?? Colors.Blue, layer.RenderToCadEntities());
                }

                foreach (var m in MapLayers)
                {
                    foreach (var e in m.RenderToCadEntities())
                    {
                        yield return e;
                    }
                }
            }
        }

        /// <summary>
        /// Entity layers are tried first, then child map layers from the last in MapLayers to the
        /// first. Hidden layers are skipped and every hit is yielded, so one point can return
        /// several visuals.
        /// </summary>
        public IEnumerable<Visual> GetVisual(Point point)
        {
            foreach (var layer in EntityLayers)
            {
                if (layer.Value.Visibility == Visibility.Visible)
                {
                    var visual = layer.Value.GetVisual(point);
                    if (visual != null)
                        yield return visual;
                }
            }

            for (var layerIndex = MapLayers.Count - 1; layerIndex >= 0; layerIndex--)
            {
                if (MapLayers[layerIndex].Visibility == Visibility.Visible)
                {
                    foreach (var visual in MapLayers[layerIndex].GetVisual(point))
                        yield return visual;
                }
            }
        }

        public IEnumerable<Visual> GetVisuals(Geometry region)
        {
            foreach (var layer in EntityLayers)
            {
                if (layer.Value.Visibility == Visibility.Visible)
                {
                    var list = layer.Value.GetVisuals(region);
                    foreach (var visual in list)
                        yield return visual;
                }
            }

            for (var layerIndex = MapLayers.Count - 1; layerIndex >= 0; layerIndex--)
            {
                if (MapLayers[layerIndex].Visibility == Visibility.Visible)
                {
                    foreach (var visual in MapLayers[layerIndex].GetVisuals(region))
                        yield return visual;
                }
            }
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Id", Id),
                new XAttribute("Name", LayerName??"None"),
                new XAttribute("Visible", Visibility == Visibility.Visible));
            // A hidden layer writes only its own attributes; nothing below it is saved.
            if (Visibility != Visibility.Visible)
            {
                return element;
            }
            if (EntityLayers.Values.Any())
            {
                var layers = new XElement("EntityLayers");
                foreach (var layer in EntityLayers.Values)
                {
                    // Only hidden entity layers are written.
                    if (layer.Visibility != Visibility.Visible)
                    {
                        var layerElement = layer.ToXElement("EntityLayer");
                        if (layerElement != null)
                        {
                            layers.Add(layerElement);
                        }
                    }
                }
                if (!layers.IsEmpty)
                {
                    element.Add(layers);
                }
            }
            if (MapLayers.Any())
            {
                var layers = new XElement("MapLayers");
                foreach (var layer in MapLayers)
                {
                    var layerElement = layer.ToXElement("MapLayer");
                    if (layerElement != null)
                    {
                        // A child is written when it is hidden or has saved descendants. IsEmpty
                        // ignores attributes, so a visible child with nothing hidden below it is
                        // left out; if only a grandchild is hidden, the chain down to it is kept.
                        if (!layerElement.IsEmpty || layer.Visibility != Visibility.Visible)
                        {
                            layers.Add(layerElement);
                        }
                    }
                }
                if (!layers.IsEmpty)
                {
                    element.Add(layers);
                }
            }
            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing Visible attribute means visible; a value that is not a valid boolean
            // throws FormatException.
            var visible = (bool?)element.Attribute("Visible") ?? true;
            Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public XElement ConfigXElement { get; private set; }

        public XElement FindXElementForMapLayer(Guid mapLayerId)
        {
            if (ConfigXElement == null)
            {
                return null;
            }
            var contained = ConfigXElement.Element("MapLayers");
            if (contained == null)
            {
                return null;
            }
            // Matches on the Id attribute; elements without one are skipped, and the first match
            // wins.
            return contained.Elements("MapLayer").FirstOrDefault(i =>
            {
                var a = (Guid?)i.Attribute("Id");
                return a.HasValue && a.Value == mapLayerId;
            });
        }

        public XElement FindXElementForMapEntityLayer(Guid mapEntityLayerId)
        {
            if (ConfigXElement == null)
            {
                return null;
            }
            var contained = ConfigXElement.Element("EntityLayers");
            if (contained == null)
            {
                return null;
            }
            return contained.Elements("EntityLayer").FirstOrDefault(i =>
            {
                var a = (Guid?)i.Attribute("Id");
                return a.HasValue && a.Value == mapEntityLayerId;
            });
        }
    }
}
