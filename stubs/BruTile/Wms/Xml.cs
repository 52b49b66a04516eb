// Stand-in for BruTile: element look-up by local name for the WMS capabilities reader.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BruTile.Wms
{
    internal static class Xml
    {
        public static XElement Child(XElement parent, string localName) => Children(parent, localName).FirstOrDefault();

        public static IEnumerable<XElement> Children(XElement parent, string localName) =>
            parent.Elements().Where(e => e.Name.LocalName == localName);

        public static string Value(XElement parent, string localName) => ((string)Child(parent, localName))?.Trim();
    }
}
