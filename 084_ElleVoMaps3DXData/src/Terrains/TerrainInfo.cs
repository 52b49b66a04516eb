/*
 * Terrain metadata: level count, input CRS name and bounds, input grid size, and output and
 * vertical CRS names and ids with a base-level error. Save writes it as indented JSON to
 * TerrainInfo.json in a folder. DownloadTerrainInfo reads that file back from a local folder or
 * over the web and rebuilds the object with Json.NET.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.IO;
using System.Net;
using System.Windows.Media.Media3D;
using static System.Math;

namespace ElleVo.Maps3DX.Data.Terrains
{
    public class TerrainInfo
    {
        /// <summary>
        /// All properties are get-only, so Json.NET deserializes through this constructor by
        /// matching parameter names to JSON property names case-insensitively. Renaming a parameter
        /// but not its property breaks loading of saved files.
        /// </summary>
        public TerrainInfo(int numberOfLevels, string inputCrsName, Rect3D inputCrsBounds,
            int inputGridNumberOfPointsX, int inputGridNumberOfPointsY,
            string outputCrsName, double outputCrsBaseLevelMaxError, int outputCrsId, int verticalCrsId, string verticalCrsName)
        {
            NumberOfLevels = numberOfLevels;
            InputCrsName = inputCrsName;
            InputCrsBounds = inputCrsBounds;
            InputGridNumberOfPointsX = inputGridNumberOfPointsX;
            InputGridNumberOfPointsY = inputGridNumberOfPointsY;
            OutputCrsName = outputCrsName;
            OutputCrsBaseLevelMaxError = outputCrsBaseLevelMaxError;
            VerticalCrsId = verticalCrsId;
            OutputCrsId = outputCrsId;
            VerticalCrsName = verticalCrsName;
        }

        public int NumberOfLevels { get; }

        public string InputCrsName { get; }

        public Rect3D InputCrsBounds { get; }

        public int InputGridNumberOfPointsX { get; }

        public int InputGridNumberOfPointsY { get; }

        public string OutputCrsName { get; }

        public double OutputCrsBaseLevelMaxError { get; }

        public string VerticalCrsName { get; }

        public int OutputCrsId { get; }

        public int VerticalCrsId { get; }

        public const string TerrainFileName = "TerrainInfo.json";

        /// <summary>
        /// Overwrites any existing file; the folder must already exist.
        /// </summary>
        public void Save(string folderPath)
        {
            File.WriteAllText(Path.Combine(folderPath, TerrainFileName),
                JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        /// <summary>
        /// The argument must be an absolute path or URI, because new Uri rejects relative strings.
        /// File URIs and absolute local paths are read from disk. Anything else is fetched with
        /// WebClient, with the file name appended directly to the normalized source and no
        /// separator added here.
        /// </summary>
        public static TerrainInfo DownloadTerrainInfo(string terrainDataPath)
        {
            var terrainDataUri = new Uri(terrainDataPath);
            string fileContent;
            if (terrainDataUri.IsFile)
            {
                fileContent = File.ReadAllText(Path.Combine(terrainDataUri.LocalPath, TerrainFileName));
            }
            else
            {
                using (var webClient = new WebClient())
                {
                    fileContent = webClient.DownloadString(new Uri(TerrainUtilities.NormalizeTerrainSource(terrainDataPath) + TerrainFileName));
                }
            }
            return JsonConvert.DeserializeObject<TerrainInfo>(fileContent);
        }
    }
}
