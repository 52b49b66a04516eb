using System;
using System.IO;
using System.Text;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// One sub-grid of an NTv2 grid shift file: an 11-record header followed by one node per grid
    /// point, each node four floats (latitude shift, longitude shift, latitude accuracy, longitude
    /// accuracy) in arc seconds. Longitude is positive west. Nodes run row by row from the south,
    /// and within a row from the east edge westwards.
    /// </summary>
    internal class SubGrid : ICloneable
    {
        private readonly double minLat;
        private readonly double maxLat;
        private readonly double minLon;
        private readonly double maxLon;
        private readonly double latInterval;
        private readonly double lonInterval;
        private readonly int lonColumnCount;
        private readonly int latRowCount;
        private readonly int nodeCount;

        private readonly float[] latShift;
        private readonly float[] lonShift;
        private readonly float[] latAccuracy;
        private readonly float[] lonAccuracy;

        private SubGrid[] subGrid;

        /// <summary>
        /// Reads the header and the nodes from the current position of the reader.
        /// </summary>
        public SubGrid(BinaryReader br, bool bigEndian, bool loadAccuracy)
        {
            SubGridName = ReadString(br);
            ParentSubGridName = ReadString(br);
            Created = ReadString(br);
            Updated = ReadString(br);
            minLat = ReadDouble(br, bigEndian);
            maxLat = ReadDouble(br, bigEndian);
            minLon = ReadDouble(br, bigEndian);
            maxLon = ReadDouble(br, bigEndian);
            latInterval = ReadDouble(br, bigEndian);
            lonInterval = ReadDouble(br, bigEndian);
            nodeCount = ReadInt(br, bigEndian);

            lonColumnCount = 1 + (int)Math.Round((maxLon - minLon) / lonInterval);
            latRowCount = 1 + (int)Math.Round((maxLat - minLat) / latInterval);

            latShift = new float[nodeCount];
            lonShift = new float[nodeCount];
            if (loadAccuracy)
            {
                latAccuracy = new float[nodeCount];
                lonAccuracy = new float[nodeCount];
            }

            for (int i = 0; i < nodeCount; i++)
            {
                latShift[i] = Util.GetFloat(br.ReadBytes(4), bigEndian);
                lonShift[i] = Util.GetFloat(br.ReadBytes(4), bigEndian);
                var latAcc = Util.GetFloat(br.ReadBytes(4), bigEndian);
                var lonAcc = Util.GetFloat(br.ReadBytes(4), bigEndian);
                if (loadAccuracy)
                {
                    latAccuracy[i] = latAcc;
                    lonAccuracy[i] = lonAcc;
                }
            }
        }

        public string SubGridName { get; }

        public string ParentSubGridName { get; }

        public string Created { get; }

        public string Updated { get; }

        public int NodeCount => nodeCount;

        public int LatRowCount => latRowCount;

        public int LonColumnCount => lonColumnCount;

        public void SetSubGridArray(SubGrid[] children)
        {
            subGrid = children;
        }

        /// <summary>
        /// True when the position (seconds, longitude positive west) lies inside this grid; the
        /// north and west edges belong to the neighbouring grid.
        /// </summary>
        private bool IsCoordWithin(double lon, double lat)
        {
            return lon >= minLon && lon < maxLon && lat >= minLat && lat < maxLat;
        }

        /// <summary>
        /// The densest grid covering the position: a child that covers it, else this grid, or null
        /// when this grid does not cover it.
        /// </summary>
        public SubGrid GetSubGridForCoord(double lon, double lat)
        {
            if (!IsCoordWithin(lon, lat))
            {
                return null;
            }

            if (subGrid != null)
            {
                foreach (var child in subGrid)
                {
                    if (child.IsCoordWithin(lon, lat))
                    {
                        return child.GetSubGridForCoord(lon, lat);
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Bilinear interpolation of the shifts (and accuracies, when loaded) at the position held
        /// by gs, which receives the results.
        /// </summary>
        public GridShift InterpolateGridShift(GridShift gs)
        {
            GetCell(gs.LonPositiveWestSeconds, gs.LatSeconds, out var indexA, out var x, out var y);
            int indexB = indexA + 1;
            int indexC = indexA + lonColumnCount;
            int indexD = indexC + 1;

            gs.SetLonShiftPositiveWestSeconds(Interpolate(lonShift[indexA], lonShift[indexB], lonShift[indexC], lonShift[indexD], x, y));
            gs.LatShiftSeconds = Interpolate(latShift[indexA], latShift[indexB], latShift[indexC], latShift[indexD], x, y);

            if (lonAccuracy == null)
            {
                gs.SetLonAccuracyAvailable(false);
            }
            else
            {
                gs.SetLonAccuracyAvailable(true);
                gs.SetLonAccuracySeconds(Interpolate(lonAccuracy[indexA], lonAccuracy[indexB], lonAccuracy[indexC], lonAccuracy[indexD], x, y));
            }

            if (latAccuracy == null)
            {
                gs.SetLatAccuracyAvailable(false);
            }
            else
            {
                gs.SetLatAccuracyAvailable(true);
                gs.LatAccuracySeconds = Interpolate(latAccuracy[indexA], latAccuracy[indexB], latAccuracy[indexC], latAccuracy[indexD], x, y);
            }

            return gs;
        }

        /// <summary>
        /// Same interpolation, returning (longitude shift positive west, latitude shift) in seconds.
        /// </summary>
        public System.Windows.Point InterpolateGridShift(double lonPositiveWestSeconds, double latSeconds)
        {
            GetCell(lonPositiveWestSeconds, latSeconds, out var indexA, out var x, out var y);
            int indexB = indexA + 1;
            int indexC = indexA + lonColumnCount;
            int indexD = indexC + 1;

            return new System.Windows.Point(
                Interpolate(lonShift[indexA], lonShift[indexB], lonShift[indexC], lonShift[indexD], x, y),
                Interpolate(latShift[indexA], latShift[indexB], latShift[indexC], latShift[indexD], x, y));
        }

        public object Clone()
        {
            var clone = (SubGrid)MemberwiseClone();
            if (subGrid != null)
            {
                var children = new SubGrid[subGrid.Length];
                for (int i = 0; i < subGrid.Length; i++)
                {
                    children[i] = (SubGrid)subGrid[i].Clone();
                }
                clone.subGrid = children;
            }
            return clone;
        }

        public override string ToString()
        {
            return SubGridName;
        }

        private void GetCell(double lon, double lat, out int indexA, out double x, out double y)
        {
            int lonIndex = (int)((lon - minLon) / lonInterval);
            int latIndex = (int)((lat - minLat) / latInterval);
            x = (lon - (minLon + (lonInterval * lonIndex))) / lonInterval;
            y = (lat - (minLat + (latInterval * latIndex))) / latInterval;
            indexA = lonIndex + (latIndex * lonColumnCount);
        }

        private static double Interpolate(float a, float b, float c, float d, double x, double y)
        {
            return a + ((b - a) * x) + ((c - a) * y) + ((a + d - b - c) * x * y);
        }

        private static string ReadString(BinaryReader br)
        {
            br.ReadBytes(8);
            return Encoding.ASCII.GetString(br.ReadBytes(8)).Trim();
        }

        private static double ReadDouble(BinaryReader br, bool bigEndian)
        {
            br.ReadBytes(8);
            return Util.GetDouble(br.ReadBytes(8), bigEndian);
        }

        private static int ReadInt(BinaryReader br, bool bigEndian)
        {
            br.ReadBytes(8);
            return Util.GetInt(br.ReadBytes(8), bigEndian);
        }
    }
}
