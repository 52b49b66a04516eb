#nullable enable
using ElleVo.Common;
using ElleVo.Maps3DX.Terrains;
using ElleVo.NavViewCore.DTM;
using ElleVo.Tiles3D.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Tiles3D
{
    /// <summary>
    /// Owns the project's terrain tile sets and the colour maps they are shaded with, keeps both in
    /// the project's config folder and tells its observers which tile sets were added, changed or
    /// removed. The 3D maps take their terrain colour maps from it.
    /// </summary>
    [Export(typeof(Tiles3DService))]
    [Export(typeof(IColorMapBrushProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class Tiles3DService : IObservable<TilesUpdateArgs>, IColorMapBrushProvider
    {
        private const string ConfigFileName = "Tiles3D.json";

        private readonly object syncRoot = new object();
        private readonly List<IObserver<TilesUpdateArgs>> observers = new List<IObserver<TilesUpdateArgs>>();
        private readonly TilesMap3dxCollectionViewModel mapsViewModel;
        private List<TileSet> tileSets = new List<TileSet>();
        private List<ColorMapConfig> colorMapConfigs = new List<ColorMapConfig>();
        private bool isLoaded;

        public Tiles3DService()
        {
            Id = Guid.NewGuid();
            // Puts the tile sets on every open and later opened 3D map.
            mapsViewModel = new TilesMap3dxCollectionViewModel(this);
        }

        /// <summary>
        /// The id of the "Terrains" layer group the service's tile sets go under on a 3D map.
        /// </summary>
        public Guid Id { get; }

        public IEnumerable<TileSet> TileSets
        {
            get
            {
                EnsureLoaded();
                lock (syncRoot)
                {
                    return tileSets.ToList();
                }
            }
        }

        public IEnumerable<ColorMapConfig> ColorMapConfigs
        {
            get
            {
                EnsureLoaded();
                lock (syncRoot)
                {
                    return colorMapConfigs.ToList();
                }
            }
        }

        private static string ConfigFilePath => Path.Combine(Config.LocalConfigProjectFolder, ConfigFileName);

        #region Tile sets

        public void Add(TileSet tileSet)
        {
            EnsureLoaded();
            lock (syncRoot)
            {
                if (tileSets.Any(t => t.Config.Id == tileSet.Config.Id))
                {
                    return;
                }

                tileSets.Add(tileSet);
            }

            SaveTileSetConfig();
            Notify(new TilesUpdateArgs(new[] { tileSet }, Enumerable.Empty<TileSet>(), Enumerable.Empty<TileSet>()));
        }

        /// <summary>
        /// Removes the tile set with the same id; the notice carries the service's own instance.
        /// </summary>
        public void Remove(TileSet tileSet)
        {
            EnsureLoaded();
            TileSet? removed;
            lock (syncRoot)
            {
                removed = tileSets.FirstOrDefault(t => t.Config.Id == tileSet.Config.Id);
                if (removed == null)
                {
                    return;
                }

                tileSets.Remove(removed);
            }

            SaveTileSetConfig();
            Notify(new TilesUpdateArgs(Enumerable.Empty<TileSet>(), Enumerable.Empty<TileSet>(), new[] { removed }));
        }

        /// <summary>
        /// Tells the observers that the tile sets with these ids have changed (their configs were
        /// edited in place); unknown ids are passed over.
        /// </summary>
        public void NotifyUpdated(IEnumerable<Guid> ids)
        {
            var idSet = new HashSet<Guid>(ids);
            List<TileSet> modified;
            lock (syncRoot)
            {
                modified = tileSets.Where(t => idSet.Contains(t.Config.Id)).ToList();
            }

            if (modified.Count == 0)
            {
                return;
            }

            Notify(new TilesUpdateArgs(Enumerable.Empty<TileSet>(), modified, Enumerable.Empty<TileSet>()));
        }

        /// <summary>
        /// Writes the tile set and colour map configs to the project's config folder; a failure is
        /// only traced.
        /// </summary>
        public void SaveTileSetConfig()
        {
            try
            {
                ConfigFile file;
                lock (syncRoot)
                {
                    file = new ConfigFile
                    {
                        TileSets = tileSets.Select(t => new TileSetConfig(t.Config)).ToList(),
                        ColorMaps = colorMapConfigs.Select(c => new ColorMapConfig(c)).ToList()
                    };
                }

                File.WriteAllText(ConfigFilePath, JsonConvert.SerializeObject(file, Formatting.Indented));
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to save the 3D tiles configuration: " + e.Message);
            }
        }

        /// <summary>
        /// What CreateTerrainFromDtmAsync needs: the source DTM and the new tile set's name,
        /// description and output path.
        /// </summary>
        public class CreateTerrainFromDtmSpec
        {
            public IDtm? Dtm { get; set; }

            public string? OutputPath { get; set; }

            public string? Name { get; set; }

            public string? Description { get; set; }
        }

        /// <summary>
        /// Building terrain tiles from a DTM needs the terrain tile generator of ElleVo.Maps3DX.Data,
        /// which this build does not have; the request is refused.
        /// </summary>
        public Task CreateTerrainFromDtmAsync(CreateTerrainFromDtmSpec spec, IProgress<string> progress, CancellationToken cancellationToken)
        {
            if (spec?.Dtm == null || string.IsNullOrEmpty(spec.OutputPath))
            {
                throw new ArgumentException("A DTM and an output path are needed to create a terrain.", nameof(spec));
            }

            progress?.Report("Creating terrain tiles from a DTM is not available in this build.");
            throw new NotSupportedException("Creating terrain tiles from a DTM needs the terrain tile generator, which is not available.");
        }

        #endregion

        #region Colour maps

        /// <summary>
        /// Replaces the colour maps and saves them. Every tile set is then reported as changed, so
        /// the 3D maps shade their terrains again with the new maps.
        /// </summary>
        public void UpdateColorMaps(IEnumerable<ColorMapConfig> configs)
        {
            EnsureLoaded();
            List<TileSet> all;
            lock (syncRoot)
            {
                colorMapConfigs = configs.ToList();
                all = tileSets.ToList();
            }

            SaveTileSetConfig();

            if (all.Count > 0)
            {
                Notify(new TilesUpdateArgs(Enumerable.Empty<TileSet>(), all, Enumerable.Empty<TileSet>()));
            }
        }

        /// <summary>
        /// The brush of the colour map with this id; the enum value is a copy by nature. An unknown
        /// id gives the first brush type.
        /// </summary>
        public ColormapBrushType GetColorMapBrush(Guid colorMapConfigId)
        {
            return FindColorMap(colorMapConfigId)?.Brush ?? default;
        }

        /// <summary>
        /// The name of the colour map with this id, null for an unknown id.
        /// </summary>
        public string? GetColorMapConfigName(Guid colorMapConfigId)
        {
            return FindColorMap(colorMapConfigId)?.Name;
        }

        public IEnumerable<Guid> ColorMapConfigIds => ColorMapConfigs.Select(c => c.Id);

        private ColorMapConfig? FindColorMap(Guid id)
        {
            return ColorMapConfigs.FirstOrDefault(c => c.Id == id);
        }

        #endregion

        #region IObservable

        public IDisposable Subscribe(IObserver<TilesUpdateArgs> observer)
        {
            lock (syncRoot)
            {
                if (!observers.Contains(observer))
                {
                    observers.Add(observer);
                }
            }

            return new Unsubscriber(this, observer);
        }

        /// <summary>
        /// Observers are called outside the lock, each on the calling thread; one that throws does
        /// not keep the notice from the others.
        /// </summary>
        private void Notify(TilesUpdateArgs args)
        {
            IObserver<TilesUpdateArgs>[] current;
            lock (syncRoot)
            {
                current = observers.ToArray();
            }

            foreach (var observer in current)
            {
                try
                {
                    observer.OnNext(args);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("3D tiles update failed: " + e.Message);
                }
            }
        }

        private sealed class Unsubscriber : IDisposable
        {
            private readonly Tiles3DService service;
            private readonly IObserver<TilesUpdateArgs> observer;

            public Unsubscriber(Tiles3DService service, IObserver<TilesUpdateArgs> observer)
            {
                this.service = service;
                this.observer = observer;
            }

            public void Dispose()
            {
                lock (service.syncRoot)
                {
                    service.observers.Remove(observer);
                }
            }
        }

        #endregion

        #region Config file

        /// <summary>
        /// Reads the configs once, on first use, when the project's config folder is known; a
        /// missing or unreadable file leaves both lists empty.
        /// </summary>
        private void EnsureLoaded()
        {
            lock (syncRoot)
            {
                if (isLoaded)
                {
                    return;
                }

                isLoaded = true;
                try
                {
                    if (!File.Exists(ConfigFilePath))
                    {
                        return;
                    }

                    var file = JsonConvert.DeserializeObject<ConfigFile>(File.ReadAllText(ConfigFilePath));
                    tileSets = (file?.TileSets ?? new List<TileSetConfig>()).Select(c => new TileSet(c)).ToList();
                    colorMapConfigs = file?.ColorMaps ?? new List<ColorMapConfig>();
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Failed to load the 3D tiles configuration: " + e.Message);
                }
            }
        }

        private class ConfigFile
        {
            public List<TileSetConfig>? TileSets { get; set; }

            public List<ColorMapConfig>? ColorMaps { get; set; }
        }

        #endregion
    }
}
