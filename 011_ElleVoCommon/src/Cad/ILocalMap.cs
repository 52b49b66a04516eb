/*
 * Adds a spatially indexed set of CAD entities to a map as a named layer with a color and line
 * thickness, and returns an IDisposable for that layer.
 */
using System;
using System.Windows.Media;
using ElleVo.Common.Cad.SpatialIndex;

namespace ElleVo.Common.Cad
{
    public interface ILocalMap
    {
        IDisposable AddCadLayer(ISpatialIndex<SpatialEntity<AutoCadEntity>> entities, string layerName,
            Color color, double thickness);
    }
}
