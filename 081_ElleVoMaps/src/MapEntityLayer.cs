/*
 * Holds a layer of map entities drawn on a canvas, and passes the scale, the culling rectangle and
 * CAD export down to each MapEntity among its visuals. A hidden layer skips rendering and export,
 * but Render still records the scale so the parameterless Render can redraw later. The layer
 * writes its id, name and visibility to XML and reads back only its visibility. MapEntityLayerEx
 * takes its id and name from an IUniqueName instead of its own properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Interfaces;

namespace ElleVo.Maps
{
    [DebuggerDisplay("{LayerName}")]
    public class MapEntityLayer : DrawingCanvas, IComparable<MapEntityLayer>, IMapLayer
    {
        public Map Map { get; protected set; }

        public virtual Guid Id { get; protected set; }

        public virtual string LayerName { get; set; }

        public MapLayer ParentLayer { get; private set; }

        public IEnumerable<IMapLayer> ChildLayers
        {
            // Always empty, because an entity layer has no child layers.
            get { yield break; }
        }

        public SolidColorBrush DefaultBrush { get; set; }

        public Dictionary<object, MapEntity> EntityList { get; set; }

        public double CurrentScale { get; set; }

        public virtual void Cull(Rect cullRect)
        {
            // The rectangle is stored before the loop so the layer keeps the last one given, and
            // then each MapEntity visual culls itself against it.
            CullRect = cullRect;
            foreach (var entry in Visuals.OfType<MapEntity>())
                entry.Cull(cullRect);
        }

        public Rect CullRect { get; protected set; }

        public Rect WorldRect { get; protected set; }

        public void ChangeParent(MapLayer newParent)
        {
            // Detaches from the old parent first and sets ParentLayer last. Passing null only
            // removes the layer from its current parent.
            ParentLayer?.RemoveLayer(this, false);
            newParent?.AddLayer(this);
            ParentLayer = newParent;
        }

        // Applies to all entities in this layer
        public virtual void Render(double scale)
        {
            // The negated test also rejects NaN, so Render(0) or Render(double.NaN) returns
            // without changing CurrentScale.
            if (!(scale > 0))
                return;

            // The scale is recorded even while the layer is hidden, so once the layer becomes
            // visible Render() redraws at this scale.
            CurrentScale = scale;

            if (Visibility != Visibility.Visible)
                return;

            foreach (var entity in Visuals.OfType<MapEntity>())
                entity.Render(scale);
        }

        public virtual IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            if (Visibility != Visibility.Visible)
                yield break;

            foreach (var entity in Visuals.OfType<MapEntity>())
            foreach (var item in entity.RenderToCadEntities())
                yield return item;
        }

        public void Render()
        {
            if (Visibility != Visibility.Visible)
                return;

            // CurrentScale starts at 0, so until a positive scale has been given this call returns
            // at once inside Render(double).
            Render(CurrentScale);
        }

        protected MapEntityLayer(Map map)
        {
            Map = map;
            // Without a map the culling rectangle keeps its default value.
            if (map != null)
                CullRect = map.WindowRect;
            EntityList = new Dictionary<object, MapEntity>();
        }

        public MapEntityLayer(Map map, Guid id, string layerName, MapLayer parentLayer = null)
            : this(map)
        {
            Id = id;
            LayerName = layerName;
            ParentLayer = parentLayer;
        }

        int IComparable<MapEntityLayer>.CompareTo(MapEntityLayer other)
        {
            // A null other ranks below this layer. Otherwise layers are ordered by an ordinal
            // comparison of Name.
            if (other == null)
                return 1;
            return string.CompareOrdinal(Name, other.Name);
        }

        public virtual XElement ToXElement(XName xName)
        {
            var ok =
                new XElement(
                    xName,
                    new XAttribute(nameof(Id), Id),
                    new XAttribute("Name", LayerName ?? "None"),
                    new XAttribute("Visible", Visibility == Visibility.Visible)
                );

            return ok;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing Visible attribute counts as visible, and false collapses the layer. Only
            // visibility is read back here.
            var visibility = (bool?)element.Attribute("Visible") ?? true;
            Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
        }

        Visibility IMapLayer.Visibility
        {
            get => Visibility;
            set => Visibility = value;
        }
    }

    public class MapEntityLayerEx : MapEntityLayer
    {
        private readonly IUniqueName uniqueName;

        public MapEntityLayerEx(Map map, IUniqueName uniqueName)
            : base(map)
        {
            // The overridden Id and LayerName read from uniqueName on every access, so it cannot
            // be null.
            if (uniqueName==null)
               throw new ArgumentNullException();
            this.uniqueName = uniqueName;
        }

        public override Guid Id => uniqueName.Id;

        public override string LayerName => uniqueName.Name;
    }
}
