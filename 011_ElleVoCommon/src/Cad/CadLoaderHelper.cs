/*
 * Loads every layer of a CAD file asynchronously. A loader from the factory reports layers one at
 * a time through a callback. A final callback closes the loader and releases a semaphore, and
 * LoadLayersAsync awaits that release before it returns the collected list.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common.Cad
{
    [Export(typeof(ICadLayerLoader))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CadLoaderHelper: ICadLayerLoader
    {
        /// <summary>
        /// The count starts at zero, so the wait blocks until the completion callback releases it.
        /// If the release comes before the await, the count is left at one and the wait returns at
        /// once.
        /// </summary>
        private readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        private readonly ICadFileLoaderFactory cadFileLoaderFactory;
        private readonly List<CadLayer> layers;

        [ImportingConstructor]
        public CadLoaderHelper(ICadFileLoaderFactory cadFileLoaderFactory)
        {
            this.cadFileLoaderFactory = cadFileLoaderFactory;
            layers = new List<CadLayer>();
        }

        public async Task<List<CadLayer>> LoadLayersAsync(string fileName,CancellationToken cancellationToken)
        {
            var cadFileLoader = cadFileLoaderFactory.Create(fileName, true);

            cadFileLoader.LoadAllLayers(OnLayerEntitiesLoaded, (b) =>
            {
                cadFileLoader.Close();
                OnComplete(b);
            });

            // A cancelled token ends this wait with an OperationCanceledException instead of
            // returning the list.
            await signal.WaitAsync(cancellationToken);
            return layers;
        }

        private void OnLayerEntitiesLoaded(CadLayer exportLayer)
        {
            if (exportLayer != null)
            {
                layers.Add(exportLayer);
            }
        }

        private void OnComplete(bool value)
        {
            signal.Release();
        }
    }
}
