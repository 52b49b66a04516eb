/*
 * A canvas that groups overlay entity layers under one map layer and keys each one by the Id of
 * its unique name. It saves its own visibility to XML, plus one entry for each hidden entity
 * layer. When loading, it keeps the saved EntityLayers element so that entity layers added later
 * can pick up their saved visibility in TryLoadConfig. Render and the hit-test methods pass
 * through to the entity layers, and hidden layers are skipped.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.Maps
{
    public class OverlayLayer : Canvas, IMapLayer
    {
        private readonly IUniqueName _uniqueName;

        /// <summary>
        /// Keyed by OverlayEntityLayer.Id, and kept in step with Children by AddLayer and
        /// RemoveLayer.
        /// </summary>
        private readonly Dictionary<Guid, OverlayEntityLayer> _entityLayers = new Dictionary<Guid, OverlayEntityLayer>();

        public OverlayLayer(Map map, IUniqueName uniqueName)
        {
            this.Map = map;
            _uniqueName = uniqueName;
        }

        public Guid Id => _uniqueName.Id;

        public string LayerName => _uniqueName.Name;

        public IEnumerable<IMapLayer> ChildLayers
        {
            get
            {
                foreach (var child in _entityLayers)
                {
                    yield return child.Value;
                }
            }
        }

        public Map Map { get; }

        public int ZIndex { get; set; }

        public IEnumerable<OverlayEntityLayer> OverlayEntityLayers => _entityLayers.Values;

        public XElement ToXElement(XName name)
        {
            var xElement = new XElement(name,
                new XAttribute("Id", this.Id),
                new XAttribute("Name", this.LayerName ?? "None"),
                new XAttribute("Visible", this.Visibility == Visibility.Visible));

            if (_entityLayers.Values.Any())
            {
                var entitiesElement = new XElement("EntityLayers");

                foreach (var entityLayer in _entityLayers.Values)
                {
                    // Only hidden entity layers are written. A layer with no saved entry comes
                    // back visible, because FromXElement defaults to visible.
                    if (entityLayer.Visibility != Visibility.Visible)
                    {
                        var element = entityLayer.ToXElement("EntityLayer");
                        if (element != null)
                        {
                            entitiesElement.Add(element);
                        }
                    }
                }

                // The EntityLayers element has no attributes, so IsEmpty is true when no hidden
                // layer was added, and then the element is left out.
                if (!entitiesElement.IsEmpty)
                {
                    xElement.Add(entitiesElement);
                }
            }

            return xElement;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Only stored here. Entity layers that were added before this call are not updated;
            // TryLoadConfig applies the stored entries as each new layer is added.
            _entityLayersElement = element.Element("EntityLayers");

            var visible = (bool?)element.Attribute("Visible") ?? true;

            this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private XElement _entityLayersElement;

        public OverlayEntityLayer CreateEntityLayer(IUniqueName item) =>
            new OverlayEntityLayer(this.Map, item);

        /// <summary>
        /// Looks the layer up by uniqueName.Id first. A new layer is made only on a miss, so
        /// repeated calls with the same Id return the same instance.
        /// </summary>
        public OverlayEntityLayer GetOrCreateAndAddEntityLayer(IUniqueName uniqueName)
        {
            if (_entityLayers.TryGetValue(uniqueName.Id, out var overlayLayer))
            {
                return overlayLayer;
            }

            overlayLayer = CreateEntityLayer(uniqueName);

            this.AddLayer(overlayLayer);

            return overlayLayer;
        }

        public void AddLayer(OverlayEntityLayer layer)
        {
            // Saved settings are applied before the layer is registered. Dictionary.Add throws
            // when a layer with the same Id is already present, and in that case Children is left
            // unchanged.
            TryLoadConfig(layer);

            _entityLayers.Add(layer.Id, layer);
            Children.Add(layer);
        }

        public void RemoveLayer(OverlayEntityLayer layer)
        {
            _entityLayers.Remove(layer.Id);
            Children.Remove(layer);
        }

        public void Clear()
        {
            // ToArray takes a snapshot, because RemoveLayer changes the dictionary while the loop
            // runs.
            foreach (var overlayEntityLayer in _entityLayers.Values.ToArray())
            {
                RemoveLayer(overlayEntityLayer);
            }
        }

        public void Render()
        {
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }

            foreach (var pair in _entityLayers)
            {
                pair.Value.Render();
            }
        }

        /// <summary>
        /// Yields at most one visual per visible entity layer: the non-null result of that layer's
        /// own GetVisual for the point.
        /// </summary>
        public IEnumerable<Visual> GetVisual(Point point)
        {
            foreach (var pair in _entityLayers)
            {
                if (pair.Value.Visibility != Visibility.Visible)
                {
                    continue;
                }

                var visual = pair.Value.GetVisual(point);

                if (visual != null)
                {
                    yield return visual;
                }
            }
        }

        /// <summary>
        /// Joins the region hits of every visible entity layer, in dictionary order.
        /// </summary>
        public IEnumerable<Visual> GetVisuals(Geometry region)
        {
            foreach (var pair in _entityLayers)
            {
                if (pair.Value.Visibility != Visibility.Visible)
                {
                    continue;
                }

                var visuals = pair.Value.GetVisuals(region);

                foreach (var visual in visuals)
                {
                    yield return visual;
                }
            }
        }

        private void TryLoadConfig(OverlayEntityLayer layer)
        {
            // Matches a saved EntityLayer entry by its Id attribute, and the first match wins. If
            // nothing was loaded, or no entry matches, the layer keeps its current settings.
            var config = this._entityLayersElement?.Elements("EntityLayer")
                .FirstOrDefault(i => (Guid?)i.Attribute("Id") == layer.Id);

            if (config != null)
            {
                layer.FromXElement(config);
            }
        }

        Visibility IMapLayer.Visibility
        {
            get => this.Visibility;
            set => this.Visibility = value;
        }
    }
}
