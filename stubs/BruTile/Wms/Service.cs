// Stand-in for BruTile: Service, the Service section of WMS capabilities (its title).
using System.Xml.Linq;

namespace BruTile.Wms
{
    public class Service
    {
        internal Service(XElement element)
        {
            Title = Xml.Value(element, "Title") ?? string.Empty;
        }

        public string Title { get; }
    }
}
