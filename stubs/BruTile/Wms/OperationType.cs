// Stand-in for BruTile: OperationType, one WMS operation and the output formats it offers.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BruTile.Wms
{
    public class OperationType
    {
        internal OperationType(XElement element)
        {
            Format = Xml.Children(element, "Format").Select(f => f.Value.Trim()).Where(f => f.Length > 0).ToList();
        }

        /// <summary>
        /// The MIME types in document order, e.g. "image/png".
        /// </summary>
        public List<string> Format { get; }
    }
}
