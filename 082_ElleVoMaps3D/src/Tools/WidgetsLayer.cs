/*
 * Holds a map's widgets both in insertion order and by name, and disposes all of them together.
 */
namespace ElleVo.Maps3D.Tools
{
    using System;
    using System.Collections.Generic;
    using ElleVo.Maps3D.Models;

    public class WidgetsLayer : IDisposable
    {
        private List<IWidget> widgets;

        private Map3D map3D;

        private Dictionary<string, IWidget> dictionary;

        public WidgetsLayer(Map3D map3d)
        {
            this.map3D = map3d;
            this.widgets = new List<IWidget>();
            this.dictionary = new Dictionary<string, IWidget>();
        }

        public void AddWidget(params IWidget[] items)
        {
            foreach (var item in items)
            {
                this.widgets.Add(item);
                // Dictionary.Add throws on a name already present, after the item has already gone
                // into the list.
                this.dictionary.Add(item.Name, item);
            }
        }

        public IEnumerable<IWidget> Widgets
        {
            get
            {
                return this.widgets;
            }
        }

        /// <summary>
        /// Lookup of widgets by their Name, filled alongside the list by AddWidget.
        /// </summary>
        public Dictionary<string, IWidget> Widget
        {
            get
            {
                return this.dictionary;
            }
        }

        public void Dispose()
        {
            foreach (var tool in this.widgets)
            {
                tool.Dispose();
            }
        }
    }
}
