/*
 * Adds to the disposable, config-aware GIS layer contract a method that builds a map entity layer
 * for a map, with an optional parent layer.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Maps;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.Gis.Layers
{
    partial interface IGisLayer : IDisposable, IConfigChanged
    {
        MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null);
    }
}
