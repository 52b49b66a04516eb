// Stand-in for BruTile: Layer, a node of the WMS layer tree (name, title, queryable flag, child layers).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BruTile.Wms
{
    public class Layer
    {
        internal Layer(XElement element)
        {
            Name = Xml.Value(element, "Name") ?? string.Empty;
            Title = Xml.Value(element, "Title") ?? string.Empty;
            string queryable = ((string)element.Attribute("queryable"))?.Trim();
            Queryable = queryable == "1" || queryable == "true";
            ChildLayers = Xml.Children(element, "Layer").Select(e => new Layer(e)).ToList();
        }

        /// <summary>
        /// Empty for a layer that only groups others.
        /// </summary>
        public string Name { get; }

        public string Title { get; }

        public bool Queryable { get; }

        public List<Layer> ChildLayers { get; }
    }
}
