// Stand-in for BruTile: Capability, the Capability section of WMS capabilities (requests and root layer).
using System;
using System.Xml.Linq;

namespace BruTile.Wms
{
    public class Capability
    {
        internal Capability(XElement element)
        {
            XElement request = Xml.Child(element, "Request") ?? throw new FormatException("The WMS capabilities have no Request element.");
            Request = new Request(request);
            XElement layer = Xml.Child(element, "Layer");
            Layer = layer == null ? null : new Layer(layer);
        }

        public Request Request { get; }

        /// <summary>
        /// The top layer of the layer tree, or null when the document has none.
        /// </summary>
        public Layer Layer { get; }
    }
}
