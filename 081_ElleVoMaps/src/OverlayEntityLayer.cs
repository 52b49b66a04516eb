/*
 * A drawing canvas that holds overlay entities as visuals and serves as a map layer with no child
 * layers. Its Id and name come from the injected unique name. Only visibility is restored from
 * XML; the Id and Name attributes are written but not read back. Render does nothing while the
 * layer is hidden, and otherwise asks each OverlayEntity visual to redraw itself. Visuals of any
 * other type are skipped.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.Maps
{
    public class OverlayEntityLayer : DrawingCanvas, IMapLayer
    {
        private readonly IUniqueName _uniqueName;

        public OverlayEntityLayer(Map map, IUniqueName uniqueName)
        {
            this.Map = map;
            _uniqueName = uniqueName;
        }

        public XElement ToXElement(XName xName)
        {
            var element = new XElement(xName,
                new XAttribute("Id", this.Id),
                new XAttribute("Name", this.LayerName ?? "None"),
                new XAttribute("Visible", this.Visibility == Visibility.Visible));

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing Visible attribute leaves the layer visible. A value that is not a valid
            // boolean makes the cast throw.
            var visible = (bool?)element.Attribute("Visible") ?? true;

            this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public Guid Id => _uniqueName.Id;

        public string LayerName => _uniqueName.Name;

        public IEnumerable<IMapLayer> ChildLayers
        {
            get
            {
                yield break;
            }
        }

        public Map Map { get; }

        protected void AddMapEntity(OverlayEntity mapEntity) =>
            this.AddVisual(mapEntity);

        protected void RemoveMapEntity(OverlayEntity mapEntity) =>
            this.DeleteVisual(mapEntity);

        public virtual void Render()
        {
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }

            var entities = this.Visuals.OfType<OverlayEntity>();

            foreach (var entity in entities)
            {
                entity.Render();
            }
        }

        Visibility IMapLayer.Visibility
        {
            get => this.Visibility;
            set => this.Visibility = value;
        }
    }
}
