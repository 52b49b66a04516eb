using System.IO;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// A local grid that also carries the extent and node spacing read from a .las/.los file pair.
    /// </summary>
    internal class NadConGridShift : LocalGrid
    {
        public NadConGridShift(double lonMin, double latMin, double lonMax, double latMax, double lonDelta,
                               double latDelta, int columns, int rows) : base(columns, rows)
        {
            LonMin = lonMin;
            LatMin = latMin;
            LonMax = lonMax;
            LatMax = latMax;

            LonDelta = lonDelta;
            LatDelta = latDelta;
        }

        /// <summary>
        /// Gets or sets the minimum latitude present in the associated grid shift file
        /// </summary>
        public double LatMin { get; private set; }

        /// <summary>
        /// Gets or sets the maximum latitude present in the associated grid shift file
        /// </summary>
        public double LatMax { get; private set; }

        /// <summary>
        /// Gets or sets the minimum longitude present in the associated grid shift file
        /// </summary>
        public double LonMin { get; private set; }

        /// <summary>
        /// Gets or sets the maximum longitude present in the associated grid shift file
        /// </summary>
        public double LonMax { get; private set; }

        /// <summary>
        /// Gets or sets the difference between data points in the latitude dimension
        /// </summary>
        public double LatDelta { get; private set; }

        /// <summary>
        /// Gets or sets the difference between data points in the longitude dimension
        /// </summary>
        public double LonDelta { get; private set; }
    }

    internal class NadConGridShiftFactor
    {
        /// <summary>
        /// Loads appropriate grid shift data based upon the file format and file arguments provided
        /// </summary>
        /// <param name="latFile">The latitude shift file</param>
        /// <param name="lonFile">The longitude shift file</param>
        /// <returns>NadConGridShift implementation</returns>
        public static NadConGridShift LoadGridShift(string latFile, string lonFile)
        {
            // Only a .las latitude file paired with a .los longitude file is accepted, with the
            // extension check ignoring case; anything else throws ArgumentException.
            if(Path.GetExtension(latFile).Equals(".las", System.StringComparison.OrdinalIgnoreCase) 
                && Path.GetExtension(lonFile).Equals(".los", System.StringComparison.OrdinalIgnoreCase))
            {
                return LoadBinaryGrid(latFile, lonFile);
            }

            throw new System.ArgumentException("Unsupported file format");
        }

        /// <summary>
        /// Loads binary grid based shift based upon the las and los files
        /// </summary>
        private static NadConGridShift LoadBinaryGrid(string latGridFile, string lonGridFile)
        {
            NadConGridShift localShift = null;
            try
            {
#pragma warning disable CA2000
                using(BinaryReader latReader = new BinaryReader(File.OpenRead(latGridFile)))
                using(BinaryReader lonReader = new BinaryReader(File.OpenRead(lonGridFile)))
#pragma warning restore CA2000
                { 
                    // Both files skip the same 64 leading bytes before the grid description.
                    latReader.BaseStream.Seek(64, SeekOrigin.Begin);
                    lonReader.BaseStream.Seek(64, SeekOrigin.Begin);

                    // Fields are read in BinaryReader's little-endian order.
                    int gs_nodeCount = latReader.ReadInt32();
                    int gs_fileCount = latReader.ReadInt32();
                    int rec_size = latReader.ReadInt32();

                    float gs_lonWest = latReader.ReadSingle();
                    float gs_lonEastDelta = latReader.ReadSingle();
                    float gs_latSouth = latReader.ReadSingle();
                    float gs_latNorthDelta = latReader.ReadSingle();
                    float gs_latLonDelta = latReader.ReadSingle();

                    // Example: west -131, delta 0.25 and 273 nodes give east = -131 + 272 * 0.25 =
                    // -63. This is computed in float.
                    float gs_lonEast = gs_lonWest + (gs_nodeCount - 1) * gs_lonEastDelta;
                    float gs_latNorth = gs_latSouth + (gs_fileCount - 1) * gs_latNorthDelta;

                    // Verify Lat grid and Lon grid are identical in extents
                    if (gs_nodeCount != lonReader.ReadInt32() || gs_fileCount != lonReader.ReadInt32()
                        || rec_size != lonReader.ReadInt32()
                        || gs_lonWest != lonReader.ReadSingle() || gs_lonEastDelta != lonReader.ReadSingle()
                        || gs_latSouth != lonReader.ReadSingle() || gs_latNorthDelta != lonReader.ReadSingle()
                        || gs_latLonDelta != lonReader.ReadSingle()
                       )
                    {
                        throw new System.InvalidOperationException("GRID Headers are not equal");
                    }
                
                    // Skip Remainder of Header
                    int xtra = (gs_nodeCount * 4) + 4 - 96;
                    // The header fills one row record of nodeCount * 4 + 4 bytes, and 96 bytes (64
                    // skipped plus 32 read) are already consumed. With 273 nodes, 1096 - 96 = 1000
                    // bytes are skipped.
                    latReader.BaseStream.Seek(latReader.BaseStream.Position + xtra, SeekOrigin.Begin);
                    lonReader.BaseStream.Seek(lonReader.BaseStream.Position + xtra, SeekOrigin.Begin);

                    // Columns come from the node count and rows from the record count. A count
                    // below 2 makes LocalGrid throw, which ends the load.
                    localShift = new NadConGridShift(gs_lonWest, gs_latSouth, gs_lonEast, gs_latNorth, gs_lonEastDelta, gs_latNorthDelta, gs_nodeCount, gs_fileCount);
                
                    int row = 0, col = 0;
                    for (row = 0; row < gs_fileCount; row++)
                    {
                        // Each row record starts with a 4-byte field, skipped here, followed by
                        // nodeCount floats.
                        latReader.BaseStream.Seek(latReader.BaseStream.Position + 4, SeekOrigin.Begin);
                        lonReader.BaseStream.Seek(lonReader.BaseStream.Position + 4, SeekOrigin.Begin);
                        for (col = 0; col < gs_nodeCount; col++)
                        {
                            // X takes the longitude shift and Y the latitude shift, which is the
                            // order LocalGridTransformation reads them in.
                            localShift.SetLocalPoint(col, row, lonReader.ReadSingle(), latReader.ReadSingle());
                        }
                    }
                }
            }
            catch(System.Exception)
            {
                throw;
            }

            // Any open, read or validation step that throws passes its exception on to the
            // caller.
            return localShift;
        }
    }
}
