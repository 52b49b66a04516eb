/*
 * Loads a CAD drawing as WPF Geometry, either whole or for one named layer, in awaitable and
 * blocking forms. Each blocking form takes an optional wait limit. LoadAllLayers hands each layer
 * to a callback and takes an optional onComplete callback that receives a bool. The loader is
 * disposable and also has a separate Close.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public interface ICadFileLoader : IDisposable
    {
        Task<Geometry> LoadDrawingGeometryAsync();
        Geometry LoadDrawingGeometry(TimeSpan? timeToWait = null);
        Task<IReadOnlyList<CadLayer>> LoadDrawingLayersAsync();
        Task<IEnumerable<CadLayer>> LoadDrawingSummaryAsync();
        IEnumerable<CadLayer> LoadDrawingSummary(TimeSpan? timeToWait = null);
        Task<Geometry> LoadLayerGeometryAsync(string layerName);
        Geometry LoadLayerGeometry(string layerName, TimeSpan? timeToWait = null);
        void LoadAllLayers(Action<CadLayer> onLayerLoaded, Action<bool> onComplete = null);
        void Close();
    }
}
