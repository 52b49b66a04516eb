// Stand-in for BruTile: Request, the operations a WMS offers (GetMap).
using System;
using System.Xml.Linq;

namespace BruTile.Wms
{
    public class Request
    {
        internal Request(XElement element)
        {
            XElement getMap = Xml.Child(element, "GetMap") ?? throw new FormatException("The WMS capabilities have no GetMap request.");
            GetMap = new OperationType(getMap);
        }

        public OperationType GetMap { get; }
    }
}
