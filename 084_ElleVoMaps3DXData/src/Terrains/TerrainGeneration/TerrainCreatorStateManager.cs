/*
 * Tracks and saves the progress of a multi-level terrain tile build in a destination folder, so
 * that a stopped run can be resumed. The constructor works out the level count from the input grid
 * size and sets up one flat progress array for the tiles of every level. It then locks the folder
 * with a lock file and either loads a saved progress file or starts fresh. Each processing step
 * calls SaveTile, which writes the tile file, updates flags and a weighted counter under syncRoot,
 * and triggers a JSON save at most every 30 seconds. Once the level-0 tile is complete, the
 * terrain info replaces the progress files, and Dispose forces a final save and releases the lock.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Data.Terrains.TerrainGeneration
{
    internal class TerrainCreatorStateManager : IDisposable
    {
        #region Private types

        /// <summary>
        /// Per-tile progress flags, serialized to the progress JSON file as part of
        /// StatePersistence, so these properties define that file's format.
        /// </summary>
        private class TileGenerationInfo
        {
            public bool TriangulationCompleted { get; set; }
            public bool NormalsGenerationCompleted { get; set; }
            public bool TileIsBlank { get; set; }
            /// <summary>
            /// One flag per sub-tile slot, copied from the tile's SubTilesInfo when triangulation
            /// is recorded.
            /// </summary>
            public bool[] HasSubTiles { get; set; } = new bool[4];
        }

        /// <summary>
        /// Root object of the progress JSON file; LoadState compares its TerrainInfo and array
        /// length with the current parameters before adopting it.
        /// </summary>
        private class StatePersistence
        {
            public TerrainInfo TerrainInfo { get; set; }
            public TileGenerationInfo[] GenerationProgress { get; set; }
        }

        #endregion

        /// <summary>
        /// Progress for the tiles of all levels, level 0 first; a level's tiles start at
        /// tileLevelStartIndexes[level] and are stored row by row, side tiles per row.
        /// </summary>
        private readonly TileGenerationInfo[] generationProgress;
        /// <summary>
        /// Offset into generationProgress of each level's first tile; entry 0 stays 0.
        /// </summary>
        private readonly int[] tileLevelStartIndexes;

        /// <summary>
        /// Triangulation and normals weights sum to 1, so a fully processed tile adds exactly 1 to
        /// GeneratedNumberOfTiles.
        /// </summary>
        internal const double TriangulationTimeWeight = 0.9;
        internal const double NormalVectorsGenerationTimeWeight = 0.1;

        /// <summary>
        /// Guards the progress flags, GeneratedNumberOfTiles and the whole of SaveState, because
        /// SaveTile may be called for several tiles at once.
        /// </summary>
        private readonly object syncRoot = new object();
        private TerrainInfo terrainInfo;

        public TerrainCreatorStateManager(string destinationPath, string inputCrsName, Rect3D inputCrsBounds,
            int inputGridNumberOfPointsX, int inputGridNumberOfPointsY, string outputCrsName, double outputCrsBaseLevelMaxError,
            bool allowContinue, int outputCrsId, string verticalCrsName, int verticalCrsId)
        {
            this.DestinationPath = destinationPath;

            int numberOfLevels = 1;
            int tempPointCount;
            // Grows the covered point count from 256 by doubling the intervals (256, 511, 1021,
            // ...) until it reaches both grid sizes; e.g. 600 by 400 points stops at 1021 with 3
            // levels, and grids of up to 256 points each way keep 1 level.
            for (tempPointCount = 256; tempPointCount < inputGridNumberOfPointsX || tempPointCount < inputGridNumberOfPointsY; tempPointCount = ((tempPointCount - 1) * 2) + 1)
            {
                numberOfLevels++;
                if (numberOfLevels > 30)
                {
                    throw new ArgumentException("Invalid point count");
                }
            }

            this.terrainInfo = new TerrainInfo(numberOfLevels, inputCrsName, inputCrsBounds, inputGridNumberOfPointsX,
                inputGridNumberOfPointsY, outputCrsName, outputCrsBaseLevelMaxError, outputCrsId, verticalCrsId, verticalCrsName);

            this.folderLockPath = Path.Combine(DestinationPath, "FolderLock.~tmp");
            this.progressFilePath = Path.Combine(DestinationPath, "TileGenerationProgress.json");
            this.progressFilePathTemp = this.progressFilePath + ".temp";

            // Each level's start is the previous start plus Pow2 of the previous level's side
            // count, so the levels sit one after another in the flat array.
            this.tileLevelStartIndexes = new int[this.NumberOfLevels];
            for (int l = 1; l < this.NumberOfLevels; l++)
            {
                this.tileLevelStartIndexes[l] = this.tileLevelStartIndexes[l - 1] + Maps3DXDataUtilities.Pow2(this.GetHorizontalVerticalTileCountPerLevel(l - 1));
            }
            unchecked
            {
                this.TotalNumberOfTiles = this.tileLevelStartIndexes.Last() + Maps3DXDataUtilities.Pow2(this.GetHorizontalVerticalTileCountPerLevel(this.NumberOfLevels - 1));
            }

            // Removes a lock file that may be left from an earlier run before the folder is
            // checked for contents.
            Maps3DXDataUtilities.TryDeleteFile(this.folderLockPath);

            bool folderExists = Directory.Exists(DestinationPath);
            // Any file or subfolder counts as existing data, including the progress files and
            // tiles of an earlier run.
            bool folderNotEmpty = folderExists && (Directory.GetFiles(DestinationPath).Any() || Directory.GetDirectories(DestinationPath).Any());

            // Fresh entries for every tile; LoadState overwrites them in place when resuming.
            this.generationProgress = Enumerable.Range(0, this.TotalNumberOfTiles).Select(ix => new TileGenerationInfo()).ToArray();

            try
            {
                // Resuming happens only when it is allowed and there is something to resume; with
                // allowContinue set and an empty or missing folder, the code takes the fresh-start
                // branch.
                if (allowContinue && folderNotEmpty)
                {
                    InitializeFolderLock();
                    // Folder contains partial data, so try to continue
                    try
                    {
                        this.LoadState();

                        unchecked
                        {
                            // Rebuilds the weighted counter from the loaded flags; e.g. 10
                            // triangulated tiles of which 4 have normals gives 0.9*10 + 0.1*4 =
                            // 9.4.
                            this.GeneratedNumberOfTiles = TriangulationTimeWeight * Enumerable.Range(0, this.TotalNumberOfTiles).Count(ix => this.generationProgress[ix].TriangulationCompleted) +
                                NormalVectorsGenerationTimeWeight * Enumerable.Range(0, this.TotalNumberOfTiles).Count(ix => this.generationProgress[ix].NormalsGenerationCompleted);
                        }
                    }
                    catch (Exception ex) when (Maps3DXDataUtilities.IsCommonMaps3DXException(ex))
                    {
                        // Common errors from loading are reported as a single IOException that
                        // keeps the original message.
                        throw new IOException("Unable to continue previous Terrain generation: " + ex.Message);
                    }
                }
                else
                {
                    // Prepare for fresh start
                    if (!folderExists)
                    {
                        Directory.CreateDirectory(DestinationPath);
                    }
                    else if (folderNotEmpty)
                    {
                        // A fresh start refuses to mix its tiles with unrelated content already in
                        // the folder.
                        throw new InvalidOperationException("Destination path not empty");
                    }
                    InitializeFolderLock();
                    // Writes an initial progress file straight away; lastSaveTimeUtc still has its
                    // default value, so the 30-second throttle does not skip it.
                    this.SaveState();
                }
            }
            catch
            {
                // Any failure during setup releases the lock file taken above before the exception
                // propagates.
                ReleaseFolderLock();
                throw;
            }
        }

        #region Public properties

        public string DestinationPath { get; }

        public int PointCountX { get { return this.terrainInfo.InputGridNumberOfPointsX; } }

        public int PointCountY { get { return this.terrainInfo.InputGridNumberOfPointsY; } }

        public int NumberOfLevels { get { return this.terrainInfo.NumberOfLevels; } }

        public double InputZSpan { get { return this.terrainInfo.InputCrsBounds.SizeZ; } }

        public int TotalNumberOfTiles { get; }

        /// <summary>
        /// Weighted count of completed work, not whole tiles; it reaches TotalNumberOfTiles when
        /// every tile has both steps done.
        /// </summary>
        public double GeneratedNumberOfTiles { get; private set; }

        #endregion

        #region Public methods

        #region Progress and caching related

        /// <summary>
        /// Level n is a grid of 2^n by 2^n tiles, so level 0 is the single root tile.
        /// </summary>
        public int GetHorizontalVerticalTileCountPerLevel(int level)
        {
            return 1 << level;
        }

        private string GetTilePath(int level, int tileX, int tileY)
        {
            return Path.Combine(this.DestinationPath, level.ToString(NumberFormatInfo.InvariantInfo)
                + "_" + tileX.ToString(NumberFormatInfo.InvariantInfo)
                + "_" + tileY.ToString(NumberFormatInfo.InvariantInfo)
                + ".terrain_tile");
        }

        private TileGenerationInfo GetTileInfo(int level, int tileX, int tileY)
        {
            // Row-major position within the level: e.g. at level 1 (side 2), tile (1, 1) is start
            // + 1 + 1*2 = start + 3.
            return this.generationProgress[this.tileLevelStartIndexes[level] + tileX + tileY * this.GetHorizontalVerticalTileCountPerLevel(level)];
        }

        public bool CheckTileHasBeenTriangulated(int level, int tileX, int tileY)
        {
            return this.GetTileInfo(level, tileX, tileY).TriangulationCompleted;
        }

        public bool CheckTileHasItsNormalsComputed(int level, int tileX, int tileY)
        {
            return this.GetTileInfo(level, tileX, tileY).NormalsGenerationCompleted;
        }

        public bool CheckTileIsBlank(int level, int tileX, int tileY)
        {
            return this.generationProgress[this.tileLevelStartIndexes[level] + tileX + tileY * this.GetHorizontalVerticalTileCountPerLevel(level)].TileIsBlank;
        }

        public bool CheckTileHasSubTile(int level, int tileX, int tileY, int subTileIndex)
        {
            return this.generationProgress[this.tileLevelStartIndexes[level]
                + tileX + tileY * this.GetHorizontalVerticalTileCountPerLevel(level)].HasSubTiles[subTileIndex];
        }

        public void SaveTile(int level, int tileX, int tileY, TerrainTile tile, TileProcessingStep tileProcessingStep)
        {
            var progressInfo = this.generationProgress[this.tileLevelStartIndexes[level] + tileX + tileY * this.GetHorizontalVerticalTileCountPerLevel(level)];
            // A null tile writes no file, which is why LoadTile later treats a missing file as a
            // blank tile.
            tile?.SaveTile(this.GetTilePath(level, tileX, tileY));

            // Only the normals step is handled separately; every other step value records
            // triangulation, the blank flag and the sub-tile flags.
            if (tileProcessingStep == TileProcessingStep.NormalVectorsGeneration)
            {
                lock (this.syncRoot)
                {
                    progressInfo.NormalsGenerationCompleted = true;
                    this.GeneratedNumberOfTiles += NormalVectorsGenerationTimeWeight;
                }
            }
            else
            {
                // A blank tile has no sub-tiles, so every HasSubTiles slot is set to false through
                // the null-coalescing default.
                progressInfo.TileIsBlank = tile == null;
                for (int i = 0; i < this.generationProgress[0].HasSubTiles.Length; i++)
                {
                    // The slot count comes from the first entry, 4 for freshly created entries.
                    progressInfo.HasSubTiles[i] = tile?.SubTilesInfo[i].Exists ?? false;
                }

                // Only the shared flag and counter update is locked; the tile file is written
                // outside the lock.
                lock (this.syncRoot)
                {
                    progressInfo.TriangulationCompleted = true;
                    this.GeneratedNumberOfTiles += TriangulationTimeWeight;
                }
            }
                
            // Save progress
            this.SaveState();
        }

        public TerrainTile LoadTile(int level, int tileX, int tileY)
        {
            // Calling this before triangulation is recorded is an error, unlike
            // GetPreservedBorder, which returns null in that case.
            if (!CheckTileHasBeenTriangulated(level, tileX, tileY))
            {
                throw new InvalidOperationException("Tile not generated yet");
            }

            string tilePath = GetTilePath(level, tileX, tileY);

            // A triangulated tile without a file was saved as blank, so null means a blank tile
            // here.
            if (!File.Exists(tilePath))
            {
                return null;
            }

            return TerrainTile.Load(tilePath);
        }

        internal void SaveState(bool forceSave = false)
        {
            lock (this.syncRoot)
            {
                // The finished root tile marks the whole terrain as complete; from then on only
                // the terrain info is kept and both progress files are removed.
                if (this.CheckTileHasBeenTriangulated(0, 0, 0) && CheckTileHasItsNormalsComputed(0, 0, 0))
                {
                    // Save terrain info, remove any progress
                    this.terrainInfo.Save(this.DestinationPath);

                    Maps3DXDataUtilities.TryDeleteFile(this.progressFilePath);
                    Maps3DXDataUtilities.TryDeleteFile(this.progressFilePathTemp);
                }
                else
                {
                    // Skips saves made within 30 seconds of the last successful one, unless forced
                    // as in Dispose; the timestamp is updated only on success, so a failed save is
                    // retried on the next call.
                    if (!forceSave && DateTime.UtcNow < this.lastSaveTimeUtc.AddSeconds(MinSaveIntervalSeconds))
                    {
                        return;
                    }

                    // Save progress
                    try
                    {
                        var statePersistence = new StatePersistence()
                        {
                            TerrainInfo = this.terrainInfo,
                            GenerationProgress = this.generationProgress
                        };

#pragma warning disable IDE0017
                        string serializedString;
                        serializedString = JsonConvert.SerializeObject(statePersistence, Formatting.Indented);
#pragma warning restore IDE0017
                        // Writes to the temporary file first, so a crash during the write leaves
                        // the previous progress file intact.
                        File.WriteAllText(this.progressFilePathTemp, serializedString);

                        if (File.Exists(this.progressFilePath))
                        {
                            File.Delete(this.progressFilePath);
                        }

                        // If the process stops between the delete and this move, only the
                        // temporary file is left, and LoadState recovers it.
                        File.Move(this.progressFilePathTemp, this.progressFilePath);

                        this.lastSaveTimeUtc = DateTime.UtcNow;
                    }
                    catch (Exception)
                    {
                        // Ignore - progress file saving itself here doesn't have to be reliable
                    }
                }
            }
        }

        private void LoadState()
        {
            // Attempt to load completed data
            TerrainInfo existingTerrainInfo;

            try
            {
                // Reading the finished terrain info is expected to fail when the run is
                // incomplete; common errors are treated as no finished terrain.
                existingTerrainInfo = TerrainInfo.DownloadTerrainInfo(this.DestinationPath);
            }
            catch (Exception ex) when (Maps3DXDataUtilities.IsCommonMaps3DXException(ex))
            {
                existingTerrainInfo = null;
            }

            if (existingTerrainInfo != null)
            {
                throw new InvalidOperationException("There is a completed terrain in the destination folder already");
            }

            // Try the latest data if the main progress file is missing
            if (!File.Exists(this.progressFilePath) && File.Exists(this.progressFilePathTemp))
            {
                File.Move(this.progressFilePathTemp, this.progressFilePath);
            }

            if (!File.Exists(this.progressFilePath))
            {
                throw new InvalidOperationException("Progress file is missing");
            }

#pragma warning disable IDE0017
            string serializedString;
            serializedString = File.ReadAllText(this.progressFilePath);
#pragma warning restore IDE0017

            var statePersistence = JsonConvert.DeserializeObject<StatePersistence>(serializedString);
            // Any null along the chain makes a comparison fail, so an empty or malformed file is
            // rejected with the same mismatch error.
            if (!(statePersistence?.TerrainInfo?.InputGridNumberOfPointsX == this.PointCountX
                && statePersistence?.TerrainInfo?.InputGridNumberOfPointsY == this.PointCountY
                && statePersistence?.TerrainInfo?.NumberOfLevels == this.NumberOfLevels
                && statePersistence?.GenerationProgress?.Length == this.generationProgress.Length))
            {
                throw new IOException("Previously started terrain info does not match current parameters");
            }

            // The saved terrain info replaces the one built from the constructor arguments, so
            // saved values win for fields not checked above.
            this.terrainInfo = statePersistence.TerrainInfo;
            for (int i = 0; i < this.generationProgress.Length; i++)
            {
                // Copies entries into the existing array because generationProgress is readonly;
                // the lengths were checked to be equal above.
                this.generationProgress[i] = statePersistence.GenerationProgress[i];
            }
        }

        internal int[] GetPreservedBorder(int level, int tileX, int tileY, TerrainTileBorderType border)
        {
            if (!this.CheckTileHasBeenTriangulated(level, tileX, tileY))
            {
                return null;
            }

            var tile = this.LoadTile(level, tileX, tileY);
            if (tile == null)
            {
                return null;
            }

            // Input-grid step between a tile's points at this level; each tile spans 255 such
            // steps. E.g. with 3 levels at level 1, spacing is 2 and tile X 1 starts at input
            // column 510.
            int pointSpacing = 1 << (this.NumberOfLevels - 1 - level);
            int startXIndex = tileX * pointSpacing * 255;
            int startYIndex = tileY * pointSpacing * 255;
            switch (border)
            {
                case TerrainTileBorderType.Left:
                    // Returns the local indexes (0 to 255) of the points kept on the tile's left
                    // edge; e.g. a point at Y 530 in tile Y 1 gives (530 - 510) / 2 = 10.
                    return tile.InputGridPoints
                        .Where(igp => igp.X == startXIndex)
                        .Select(igp => (igp.Y - startYIndex) / pointSpacing)
                        .ToArray();
                case TerrainTileBorderType.Top:
                    return tile.InputGridPoints
                        .Where(igp => igp.Y == startYIndex)
                        .Select(igp => (igp.X - startXIndex) / pointSpacing)
                        .ToArray();
                case TerrainTileBorderType.Right:
                    // The right edge shares its column with the next tile's left edge, (tileX + 1)
                    // * spacing * 255.
                    int endXIndex = (tileX + 1) * pointSpacing * 255;
                    return tile.InputGridPoints
                        .Where(igp => igp.X == endXIndex)
                        .Select(igp => (igp.Y - startYIndex) / pointSpacing)
                        .ToArray();
                case TerrainTileBorderType.Bottom:
                    int endYIndex = (tileY + 1) * pointSpacing * 255;
                    return tile.InputGridPoints
                        .Where(igp => igp.Y == endYIndex)
                        .Select(igp => (igp.X - startXIndex) / pointSpacing)
                        .ToArray();
                default:
                    throw new NotImplementedException();
            }
        }

        #endregion

        #region Folder lock

        private string folderLockPath;
        private FileStream folderLock;

        private void InitializeFolderLock()
        {
            try
            {
                // File.Create opens the file without sharing, so a second manager on the same
                // folder fails here while this stream stays open.
                this.folderLock = File.Create(this.folderLockPath);
            }
            catch
            {
                throw new IOException("Unable to lock destination folder");
            }
        }

        private void ReleaseFolderLock()
        {
            try
            {
                // The stream must be closed before the file can be deleted.
                this.folderLock?.Dispose();

                if (this.folderLockPath != null && File.Exists(this.folderLockPath))
                {
                    File.Delete(this.folderLockPath);
                    // Clearing the path stops a later release from trying to delete the file
                    // again.
                    this.folderLockPath = null;
                }
            }
            catch (Exception ex) when (Maps3DXDataUtilities.IsCommonMaps3DXException(ex))
            {
                // Ignore - not that important
            }
        }

        #endregion

        #region IDisposable Support

        private bool isDisposed;

        public void Dispose()
        {
            // Repeated Dispose calls do nothing, so the forced save and the lock release each
            // happen once.
            if (this.isDisposed)
            {
                return;
            }

            this.isDisposed = true;

            // Forces a save even inside the 30-second window, so the last recorded progress
            // reaches disk before the lock is released.
            this.SaveState(true);
            ReleaseFolderLock();
        }

        #endregion

        #endregion

        private readonly string progressFilePath;
        private readonly string progressFilePathTemp;
        /// <summary>
        /// Minimum gap between progress saves, unless a save is forced.
        /// </summary>
        private const int MinSaveIntervalSeconds = 30;
        /// <summary>
        /// Time of the last successful progress save.
        /// </summary>
        private DateTime lastSaveTimeUtc;
    }
}
