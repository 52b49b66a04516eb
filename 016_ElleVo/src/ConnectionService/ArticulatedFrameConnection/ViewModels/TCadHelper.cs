/*
 * Loads a CAD file into a spatial index: entities from every layer returned by the registered
 * ICadLayerLoader are collected, passed through a TCad encode and decode round trip at the given
 * precision, and bulk-loaded into an RBush. Any failure yields null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Cad;
using ElleVo.Common.Cad.SpatialIndex;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels;

static class TCadHelper
{
    public static async Task<ISpatialIndex<SpatialEntity<AutoCadEntity>>?> LoadFileAsync(string fileName)
    {
        try
        {
            var loader = Caliburn.Micro.IoC.Get<ICadLayerLoader>();
            var cadLayers = await loader.LoadLayersAsync(fileName, CancellationToken.None);
            var entities = new List<AutoCadEntity>();

            foreach (var cadLayer in cadLayers)
            {
                // Entities from all layers go into one flat list, so layer membership is not kept.
                entities.AddRange(cadLayer.Entities.Search().Select(i => i.Entity));
            }

            // encode and decode entities with lesser precision
            var precision = new Precision(xyPrecision: 3, bulgePrecision: 7, anglePrecision: 7);
            var encoder = new TCadEncoder(precision);
            var encodedEntities = encoder.Encode(entities);
            var decoder = new TCadDecoder();
            var decodedEntities = decoder.Decode(encodedEntities);

            var spatialIndex = new RBush<SpatialEntity<AutoCadEntity>>();
            spatialIndex.BulkLoad(decodedEntities.Select(i => new SpatialEntity<AutoCadEntity>(i)));

            return spatialIndex;
        }
        catch
        {
        }

        // Reached only when loading throws, since the try block returns on success.
        return null;
    }
}
