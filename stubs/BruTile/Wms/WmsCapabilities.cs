// Stand-in for BruTile: WmsCapabilities, reading the service title, GetMap formats and layer tree of a WMS 1.1.x/1.3.0 capabilities document.
using System;
using System.Linq;
using System.Xml.Linq;

namespace BruTile.Wms
{
    public class WmsCapabilities
    {
        /// <summary>
        /// Elements are found by local name, so both the namespaced 1.3.0 document and the
        /// namespace-less 1.1.x document are read.
        /// </summary>
        public WmsCapabilities(XDocument document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            XElement root = document.Root ?? throw new FormatException("The WMS capabilities document is empty.");
            if (root.Name.LocalName == "ServiceExceptionReport")
            {
                string message = string.Join("; ", root.Elements().Select(e => e.Value.Trim()));
                throw new FormatException("The WMS server reported an exception: " + message);
            }

            XElement service = Xml.Child(root, "Service") ?? throw new FormatException("The WMS capabilities have no Service element.");
            XElement capability = Xml.Child(root, "Capability") ?? throw new FormatException("The WMS capabilities have no Capability element.");
            Service = new Service(service);
            Capability = new Capability(capability);
        }

        public Service Service { get; }

        public Capability Capability { get; }
    }
}
