using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Cad;

namespace ElleVo.NavViewCore.Visualizations
{
    /// <summary>
    /// The entities of CAD drawings used as 2D outlines, read through the program's CAD loader
    /// (ICadFileLoaderFactory) and kept per file, so each drawing is read once while it is unchanged.
    /// Only the layers that the drawing shows (not off, not frozen) are taken.
    /// </summary>
    public static class CadEntityRepository
    {
        private static readonly ConcurrentDictionary<string, (DateTime written, Task<IReadOnlyList<AutoCadEntity>> entities)> Cache =
            new ConcurrentDictionary<string, (DateTime, Task<IReadOnlyList<AutoCadEntity>>)>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The drawing's entities; none for an empty name or a file that does not exist. A failed read
        /// is not kept, so the next call tries again.
        /// </summary>
        public static Task<IReadOnlyList<AutoCadEntity>> LoadCadEntitiesAsync(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
            {
                return Task.FromResult<IReadOnlyList<AutoCadEntity>>(Array.Empty<AutoCadEntity>());
            }

            var fullPath = Path.GetFullPath(fileName);
            var written = File.GetLastWriteTimeUtc(fullPath);
            if (Cache.TryGetValue(fullPath, out var cached) && cached.written == written && !cached.entities.IsFaulted && !cached.entities.IsCanceled)
            {
                return cached.entities;
            }

            var task = LoadAsync(fullPath);
            Cache[fullPath] = (written, task);
            return task;
        }

        private static async Task<IReadOnlyList<AutoCadEntity>> LoadAsync(string fullPath)
        {
            var factory = IoC.Get<ICadFileLoaderFactory>();
            if (factory == null)
            {
                throw new InvalidOperationException("No CAD file loader is available.");
            }

            using (var loader = factory.Create(fullPath))
            {
                var layers = await loader.LoadDrawingLayersAsync();
                return layers
                    .Where(layer => layer.DefaultVisibility && layer.Entities != null)
                    .SelectMany(layer => layer.Entities.Search())
                    .Select(spatial => spatial.Entity)
                    .ToList();
            }
        }
    }
}
