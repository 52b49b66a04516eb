/*
 * Reads an NTv2 grid shift file and answers shift queries against it. LoadGridShiftFile checks the
 * header, detects the byte order and reads the overview fields. It then hands the same reader to
 * SubGrid once for each sub-grid record and links the sub-grids into a tree by parent name.
 * Forward queries first try the sub-grid that served the previous query and then search from the
 * top-level sub-grids. Reverse queries repeat forward queries from a refined estimate. A load must
 * complete before any query, because queries use the tree and lastSubGrid that the load sets.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows;
using ElleVo.Common.Extensions;

namespace ElleVo.Geodetics.Transforms
{
    internal class GridShiftFile
    {
        /// <summary>
        /// The Point overloads return this value when no sub-grid covers the point; both of its
        /// components are NaN.
        /// </summary>
        internal static readonly System.Windows.Point Invalid = new System.Windows.Point(double.NaN, double.NaN);

        private string overviewHeaderCountId;
        private int overviewHeaderCount;
        private int subGridHeaderCount;
        private int subGridCount;
        private string shiftType;
        private string version;

        private string fromEllipsoid = "";
        private string toEllipsoid = "";

        private double fromSemiMajorAxis;
        private double fromSemiMinorAxis;
        private double toSemiMajorAxis;
        private double toSemiMinorAxis;

        private SubGrid[] topLevelSubGrid = null;

        /// <summary>
        /// Caches the sub-grid that answered the latest successful forward query; a load sets it to
        /// the first top-level sub-grid.
        /// </summary>
        private SubGrid lastSubGrid;

        private bool bigEndian;

        private static int REC_SIZE = 16;

        private bool loadAccuracy;

        public void LoadGridShiftFile(String fileName)
        {
            // Every load asks each SubGrid to read its accuracy values as well.
            loadAccuracy = true;

            using (BinaryReader br = new BinaryReader(File.OpenRead(fileName)))
            {
                byte[] buf = new byte[8];

                fromEllipsoid = "";
                toEllipsoid = "";
                // The tree is cleared before reading, so IsLoaded reports false if the load throws
                // part way through.
                topLevelSubGrid = null;

                buf = br.ReadBytes(8);
                overviewHeaderCountId = System.Text.Encoding.ASCII.GetString(buf);
                // The file must begin with the 8 bytes NUM_OREC compared exactly, so any
                // difference in case or padding is rejected.
                if (!"NUM_OREC".Equals(overviewHeaderCountId))
                {
                    throw new ArgumentOutOfRangeException("Input file is not an NTv2 grid shift file");
                }

                buf = br.ReadBytes(8);
                // The overview record count must be 11. It is tried big-endian first and then
                // little-endian, and whichever order matches is used for every later integer
                // field.
                overviewHeaderCount = Util.GetIntBE(buf, 0);
                if (overviewHeaderCount == 11)
                {
                    bigEndian = true;
                }
                else
                {
                    overviewHeaderCount = Util.GetIntLE(buf, 0);
                    if (overviewHeaderCount == 11)
                    {
                        bigEndian = false;
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("Input file is not an NTv2 grid shift file");
                    }
                }

                buf = br.ReadBytes(8); //GS_TYPE

                buf = br.ReadBytes(8); //SUB_NAME

                buf = br.ReadBytes(8);
                subGridHeaderCount = bigEndian ? Util.GetIntBE(buf, 0) : Util.GetIntLE(buf, 0);

                buf = br.ReadBytes(8); //GS_COUNT

                buf = br.ReadBytes(8);
                subGridCount = bigEndian ? Util.GetIntBE(buf, 0) : Util.GetIntLE(buf, 0);
                SubGrid[] subGrid = new SubGrid[subGridCount];

                // From here on each field is an 8-byte label, read and discarded, followed by its
                // 8-byte value; string values keep any padding they contain.
                buf = br.ReadBytes(8); //SHIFTTYPE
                buf = br.ReadBytes(8);
                shiftType = System.Text.Encoding.ASCII.GetString(buf);

                buf = br.ReadBytes(8); //VERSION
                buf = br.ReadBytes(8);
                version = System.Text.Encoding.ASCII.GetString(buf);

                buf = br.ReadBytes(8); //SYSTEM_F
                buf = br.ReadBytes(8);
                fromEllipsoid = System.Text.Encoding.ASCII.GetString(buf);

                buf = br.ReadBytes(8); //SYSTEM_T
                buf = br.ReadBytes(8);
                toEllipsoid = System.Text.Encoding.ASCII.GetString(buf);

                buf = br.ReadBytes(8); //MAJOR_F
                buf = br.ReadBytes(8);
                fromSemiMajorAxis = BitConverter.ToDouble(buf, 0);

                buf = br.ReadBytes(8); //MINOR_F
                buf = br.ReadBytes(8);
                fromSemiMinorAxis = BitConverter.ToDouble(buf, 0);

                buf = br.ReadBytes(8); //MAJOR_T
                buf = br.ReadBytes(8);
                toSemiMajorAxis = BitConverter.ToDouble(buf, 0);

                buf = br.ReadBytes(8); //MINOR_T
                buf = br.ReadBytes(8);
                toSemiMinorAxis = BitConverter.ToDouble(buf, 0);

                // Sub-grid records follow the header in order, and each SubGrid constructor reads
                // its record from the shared reader, so they must be read one after another.
                for (int i = 0; i < subGridCount; i++)
                {
                    subGrid[i] = new SubGrid(br, bigEndian, loadAccuracy);
                }

                topLevelSubGrid = CreateSubGridTree(subGrid);
                lastSubGrid = topLevelSubGrid[0];

                br.Close();
            }
        }

        /// <summary>
        /// Builds the tree in three passes. The first counts top-level sub-grids (parent NONE, in
        /// any case) and makes an empty child list for each name. The second fills the top-level
        /// array and the child lists, and the third gives each sub-grid that has children its
        /// array. Duplicate sub-grid names make Hashtable.Add throw ArgumentException. Example: A
        /// and B with parent NONE and C with parent A give the top level [A, B] and the children
        /// [C] for A.
        /// </summary>
        private SubGrid[] CreateSubGridTree(SubGrid[] subGrid)
        {
            int topLevel = 0;
            Hashtable parentHash = new Hashtable();
            for (int i = 0; i < subGrid.Length; i++)
            {
                if (subGrid[i].ParentSubGridName.Equals("NONE", StringComparison.OrdinalIgnoreCase))
                {
                    topLevel++;
                }
                ArrayList childList = new ArrayList();
                parentHash.Add(subGrid[i].SubGridName, childList);
            }

            SubGrid[] topLevelSubGrid = new SubGrid[topLevel];

            topLevel = 0;
            for (int i = 0; i < subGrid.Length; i++)
            {
                if (subGrid[i].ParentSubGridName.Equals("NONE", StringComparison.OrdinalIgnoreCase))
                {
                    topLevelSubGrid[topLevel++] = subGrid[i];
                }
                else
                {
                    ArrayList childList = (ArrayList)parentHash[subGrid[i].ParentSubGridName];
                    childList.Add(subGrid[i]);
                }
            }

            for (int i = 0; i < subGrid.Length; i++)
            {
                ArrayList childArrayList = (ArrayList)parentHash[subGrid[i].SubGridName];
                if (childArrayList.Count > 0)
                {
                    SubGrid[] children = (SubGrid[])childArrayList.ToArray(typeof(SubGrid));
                    subGrid[i].SetSubGridArray(children);
                }
            }

            return topLevelSubGrid;
        }

        /// <summary>
        /// Tries the cached sub-grid first and then searches all top-level sub-grids. On success it
        /// writes the shift into gs, records the sub-grid name and moves the cache. When no
        /// sub-grid covers the point it returns false and leaves both gs and the cache unchanged.
        /// </summary>
        public bool GridShiftForward(GridShift gs)
        {
            SubGrid subGrid = lastSubGrid.GetSubGridForCoord(gs.LonPositiveWestSeconds, gs.LatSeconds);
            if (subGrid == null)
            {
                subGrid = GetSubGrid(gs.LonPositiveWestSeconds, gs.LatSeconds);
            }
            if (subGrid == null)
            {
                return false;
            }
            subGrid.InterpolateGridShift(gs);
            gs.SetSubGridName(subGrid.SubGridName);
            lastSubGrid = subGrid;
            return true;
        }

        /// <summary>
        /// Uses the same lookup as the overload above but returns the interpolated shift as a
        /// Point, or Invalid when no sub-grid covers the point; the cache is moved before
        /// interpolating.
        /// </summary>
        public System.Windows.Point GridShiftForward(double lonPositiveWestSeconds, double latSeconds)
        {
            SubGrid subGrid = lastSubGrid.GetSubGridForCoord(lonPositiveWestSeconds, latSeconds);
            if (subGrid == null)
            {
                subGrid = GetSubGrid(lonPositiveWestSeconds, latSeconds);
            }
            if (subGrid == null)
            {
                return GridShiftFile.Invalid;
            }
            lastSubGrid = subGrid;
            return subGrid.InterpolateGridShift(lonPositiveWestSeconds, latSeconds);
        }

        /// <summary>
        /// Inverts the forward shift by iteration: starting from the given point, each of four
        /// passes looks up the shift at the current estimate and sets the estimate to the target
        /// minus that shift. gs then receives the negated last shift and its accuracies. Example:
        /// with a uniform shift of 2 seconds every pass returns 2, so gs receives -2 and the target
        /// x maps back to x - 2. A failed lookup returns false before gs is changed.
        /// </summary>
        public bool GridShiftReverse(GridShift gs)
        {
            GridShift current = new GridShift();
            current.LonPositiveWestSeconds = gs.LonPositiveWestSeconds;
            current.LatSeconds = gs.LatSeconds;

            for (int i = 0; i < 4; i++)
            {
                if (!GridShiftForward(current))
                {
                    return false;
                }
                current.LonPositiveWestSeconds = gs.LonPositiveWestSeconds - current.GetLonShiftPositiveWestSeconds;
                current.LatSeconds = gs.LatSeconds - current.LatShiftSeconds;
            }

            gs.SetLonShiftPositiveWestSeconds(-current.GetLonShiftPositiveWestSeconds);
            gs.LatShiftSeconds = -current.LatShiftSeconds;

            // Accuracy availability follows the last forward lookup, and the values are copied
            // only when available because the getters throw otherwise.
            gs.SetLonAccuracyAvailable(current.IsLonAccuracyAvailable);
            if (current.IsLonAccuracyAvailable)
            {
                gs.SetLonAccuracySeconds(current.GetLonAccuracySeconds());
            }

            gs.SetLatAccuracyAvailable(current.IsLatAccuracyAvailable);
            if (current.IsLatAccuracyAvailable)
            {
                gs.LatAccuracySeconds = current.LatAccuracySeconds;
            }

            return true;
        }

        /// <summary>
        /// Runs the same four-pass iteration for the Point overload; the subtraction pairs X with
        /// longitude and Y with latitude, and Invalid is returned as soon as a lookup fails.
        /// </summary>
        public System.Windows.Point GridShiftReverse(double lonPositiveWestSeconds, double latSeconds)
        {
            double lon = lonPositiveWestSeconds;
            double lat = latSeconds;
            System.Windows.Point current = Invalid;

            for (int i = 0; i < 4; i++)
            {
                current = GridShiftForward(lon, lat);
                if (!current.IsValid())
                {
                    return GridShiftFile.Invalid;
                }
                lon = lonPositiveWestSeconds - current.X;
                lat = latSeconds - current.Y;
            }
            return new System.Windows.Point(-current.X, -current.Y);
        }

        /// <summary>
        /// Returns the first top-level sub-grid, in file order, whose GetSubGridForCoord gives a
        /// non-null result, or null if none does.
        /// </summary>
        private SubGrid GetSubGrid(double lon, double lat)
        {
            SubGrid grid = null;
            for (int i = 0; i < topLevelSubGrid.Length; i++)
            {
                grid = topLevelSubGrid[i].GetSubGridForCoord(lon, lat);
                if (grid != null)
                {
                    break;
                }
            }
            return grid;
        }

        public bool IsLoaded()
        {
            return topLevelSubGrid != null;
        }

        /// <summary>
        /// Returns a new array of clones of the top-level sub-grids instead of the stored array.
        /// </summary>
        public SubGrid[] GetSubGridTree()
        {
            SubGrid[] sg = new SubGrid[topLevelSubGrid.Length];
            for (int i = 0; i < topLevelSubGrid.Length; i++)
            {
                sg[i] = (SubGrid)topLevelSubGrid[i].Clone();
            }

            return sg;
        }

        public String GetFromEllipsoid()
        {
            return fromEllipsoid;
        }

        public String GetToEllipsoid()
        {
            return toEllipsoid;
        }
    }
}
