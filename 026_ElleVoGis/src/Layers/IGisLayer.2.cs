using ElleVo.Common.Interfaces;
using ElleVo.Maps;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.Gis.Layers
{
    /// <summary>
    /// A configurable layer identified by Guid; it is IDisposable, so holders must dispose it when
    /// done.
    /// </summary>
    interface IGisLayer : IDisposable, IConfigChanged
    {
        Guid Id { get; }
        string LayerName { get; }
        int SequenceNumber { get; set; }
        string Category { get; }
        string RowVersion { get; set; }
        bool IsUpdated { get; }
        void ApplyNetworkConfigConfig(XElement element, string rowVersion);
        XElement ToXElement(XName name);
        /// <summary>
        /// parentLayer defaults to null when it is omitted.
        /// </summary>
        MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null);
        Task LoadAsync();
    }
}
