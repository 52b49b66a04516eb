/*
 * Builds a DTM record and its packed elevation grid, writes both into a package file, and reads
 * such packages back. CreateDtmAsync fills the record from the creation spec and gets the grid
 * either from the spec's own grid callback or by gridding the raw points. It then hands both to
 * CreateDtmPackage, which stores the grid bytes in a data part and the JSON-serialised record in a
 * settings part. LoadDtm opens the same two parts by their fixed URIs, so the writer and the
 * reader must agree on settingsUri and dataUri.
 */
namespace ElleVo.Surface.SqlSurface.BusinessLogic
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Spatial;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using ElleVo.Common;
    using ElleVo.Common.Interfaces;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore;
    using ElleVo.NavViewCore.DTM;
    using ElleVo.NavViewCore.DTM.GridTracing;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DatabaseContext;
    using ElleVo.Surface.SqlSurface.DomainModel;
    using ElleVo.Surface.SqlSurface.Models;
    using Microsoft.SqlServer.Types;
    using Newtonsoft.Json;


    /// <summary>Write a DTM and its associated grid into a package file.</summary>
    public class FileDtmCreationService : DtmCreationServiceBase
    {
        /// <summary>
        /// These part URIs are shared by CreateDtmPackage and LoadDtm, so changing either one makes
        /// existing package files unreadable.
        /// </summary>
        public static readonly Uri settingsUri = new Uri("/data/settings.json", UriKind.Relative);
        private static readonly Uri dataUri = new Uri("/data/data.bin", UriKind.Relative);


        /// <summary>Initializes a new instance of the FileDtmCreationService class.</summary>
        public FileDtmCreationService()
        {
        }


        /// <summary>Performs the work for a DTM creation.</summary>
        /// <param name="dtmToCreate">DTM creation parameters.</param>
        /// <returns>A DTM.</returns>
        public async Task<Dtm> CreateDtmAsync(DtmCreationSpec dtmToCreate, IProgress<string> progress, CancellationToken cancellationToken)
        {
            if (dtmToCreate == null)
            {
                throw new ArgumentNullException();
            }

            // Validation runs before any work. The progress argument must not be null, because
            // Report is called on it with no check.
            dtmToCreate.Validate();

            var dtm = new Dtm
            {
                UniqueId = dtmToCreate.UniqueId,
                Name = dtmToCreate.Name,
                Description = dtmToCreate.Description,
                HorzSRID = dtmToCreate.HorzSRID,
                VertSRID = dtmToCreate.VertSRID,
                GridSpacing = dtmToCreate.GridSpacing,
                IsUsed = dtmToCreate.IsUsed,
                Display = dtmToCreate.Display,
                RevisionDate = DateTime.UtcNow,
            };

            PackedGrid grid;

            // A spec that supplies its own grid callback skips loading the points, and the
            // callback's result already carries the point count and the Z range.
            if (dtmToCreate.CreateGridAsync != null)
            {
                progress.Report("Creating grid.");
                var packedResult = await dtmToCreate.CreateGridAsync.Invoke(progress, cancellationToken, 0.05, 16);
                dtm.NumPoints = packedResult.PointCount;
                dtm.MinX = packedResult.PackedGrid.MinX;
                // The upper bound is the origin plus cell size times cell count. For example, MinX
                // 1000, CellSizeX 5 and 200 cells give MaxX 2000.
                dtm.MaxX = packedResult.PackedGrid.MinX + (packedResult.PackedGrid.CellSizeX * packedResult.PackedGrid.CellCountX);
                dtm.MinY = packedResult.PackedGrid.MinY;
                dtm.MaxY = packedResult.PackedGrid.MinY + (packedResult.PackedGrid.CellSizeY * packedResult.PackedGrid.CellCountY);
                dtm.MinZ = packedResult.MinZ;
                dtm.MaxZ = packedResult.MaxZ;
                grid = packedResult.PackedGrid;
            }
            else
            {
                progress.Report("Loading points into memory.");

                // Split the reading into bundles to reduce memory overload
                var pointBundles = dtmToCreate.Points.Split(1000000).ToList();
                double gridSpacingX = dtmToCreate.GridSpacing;
                double gridSpacingY = dtmToCreate.GridSpacing;

                // Falls back to the default vertical CRS when the DTM's VertSRID matches none of
                // the available ones.
                var verticalCrs = Geodesy.Instance.AvailableVerticalCrs.FirstOrDefault(s => s.CrsCode == dtm.VertSRID) ?? Geodesy.Instance.VerticalCrs;
                // The grid build starts here and is awaited only after the Z scan below, and both
                // enumerate the same point bundles.
                var gridTask = PackedGridFactory.CreateInMemoryFromPointsAsync(pointBundles.SelectMany(i => i), gridSpacingX, gridSpacingY, 0.05, verticalCrs, 1.0);

                progress.Report("Creating grid.");
                int npts = 0;
                double minz = double.MaxValue;
                double maxz = double.MinValue;
                // NaN elevations are neither counted nor used for the range. If every point is
                // NaN, NumPoints is 0 and MinZ and MaxZ keep double.MaxValue and double.MinValue.
                foreach (Point3D p in pointBundles.SelectMany(i => i))
                {
                    if (!double.IsNaN(p.Z))
                    {
                        npts++;
                        if (p.Z < minz)
                        {
                            minz = p.Z;
                        }

                        if (p.Z > maxz)
                        {
                            maxz = p.Z;
                        }
                    }
                }

                dtm.MinZ = minz;
                dtm.MaxZ = maxz;
                dtm.NumPoints = npts;
                grid = await gridTask;
            }

            // The bounds are set again from the final grid in both branches, so the stored record
            // always matches the grid that is written.
            dtm.MaxX = grid.MinX + (grid.CellCountX * grid.CellSizeX);
            dtm.MinX = grid.MinX;
            dtm.MinY = grid.MinY;
            dtm.MaxY = grid.MinY + (grid.CellCountY * grid.CellSizeY);
            var geometryOutlineThreshold = 1e6;
            if (grid.CellCountX * grid.CellCountY < geometryOutlineThreshold)
            {
                progress.Report("Extracting extents.");
            }

            progress.Report("Creating Zip Package");
            // The package path comes from the DTM name alone, the same lookup that
            // LoadDtm(IUniqueName) uses.
            CreateDtmPackage(FileDtm.FileDtmPath(dtm.Name), dtm, grid);

            return dtm;
        }


        /// <summary>
        /// Rebuilds a DTM from a package. The record comes from the settings JSON, and the grid
        /// comes from the data part, which is parsed with the record's vertical CRS and saved again
        /// into GridData. Throws InvalidOperationException when the JSON deserialises to null.
        /// </summary>
        public async Task<Dtm> LoadDtm(string fullPath)
        {
            var package = Package.Open(fullPath, FileMode.Open);
            var part = package.GetParts().FirstOrDefault();

            var metaData = package.GetPart(settingsUri);
            Dtm dtm;
            using (var stream = metaData.GetStream(FileMode.Open, FileAccess.Read))
            {
                using (var reader = new StreamReader(stream))
                {
                    // Only the first line is read, which works because CreateDtmPackage writes the
                    // JSON without indentation as a single line.
                    var json = await reader.ReadLineAsync();
                    dtm = JsonConvert.DeserializeObject<Dtm>(json);
                }
            }

            if (dtm == null)
            {
                throw new InvalidOperationException();
            }

            var verticalCrs = Geodesy.Instance.AvailableVerticalCrs.FirstOrDefault(s => s.CrsCode == dtm.VertSRID) ?? Geodesy.Instance.VerticalCrs;

            var dataPart = package.GetPart(dataUri);
            PackedGrid packedGrid = null;
            using (Stream dataStream = dataPart.GetStream(FileMode.Open, FileAccess.Read))
            {
                packedGrid = new PackedGrid(dataStream, verticalCrs, 0);
            }

            using (var stream = new MemoryStream())
            {
                packedGrid.Save(stream, false);
                dtm.GridData = stream.ToArray();
            }

            // The spacing is the larger of the two cell sizes; for example, cells of 5 by 10 give
            // 10.
            dtm.GridSpacing = Math.Max(packedGrid.CellSizeX, packedGrid.CellSizeY);
            package.Close();

            return dtm;
        }


        public async Task<Dtm> LoadDtm(IUniqueName dtmName)
        {
            var path = FileDtm.FileDtmPath(dtmName.Name);
            return await this.LoadDtm(path);
        }


        /// <summary>
        /// Writes a new package at packagePath. FileMode.CreateNew makes Package.Open throw if the
        /// file already exists.
        /// </summary>
        internal static void CreateDtmPackage(string packagePath, Dtm dtm, PackedGrid grid)
        {
            var package = Package.Open(packagePath, FileMode.CreateNew);

            // Setup data part
            var partUriData = PackUriHelper.CreatePartUri(dataUri);
            var dataPart = package.CreatePart(partUriData, System.Net.Mime.MediaTypeNames.Application.Octet, CompressionOption.SuperFast);
            var dataRelationShip = package.CreateRelationship(dataPart.Uri, TargetMode.Internal, "http://schemas.vendor.example/data/2016/document");

            // Write data to dtm
            using (var memoryStream = new MemoryStream())
            {
                // GridData and GridSpacing are filled before the record is serialised, so the
                // settings JSON carries its own copy of the grid bytes beside the data part.
                grid.Save(memoryStream, false);
                dtm.GridData = memoryStream.ToArray();
            }

            // Write Data to data
            using (var stream = dataPart.GetStream(FileMode.OpenOrCreate, FileAccess.Write))
            {
                grid.Save(stream, false);
            }

            dtm.GridSpacing = Math.Max(grid.CellSizeX, grid.CellSizeY);

            var partUriSettings = PackUriHelper.CreatePartUri(settingsUri);
            var settingsPart = package.CreatePart(partUriSettings, System.Net.Mime.MediaTypeNames.Application.Octet, CompressionOption.SuperFast);
            var settingsRelationShip = package.CreateRelationship(settingsPart.Uri, TargetMode.Internal, "http://schemas.vendor.example/data/2016/document");

            using (var stream = settingsPart.GetStream(FileMode.OpenOrCreate, FileAccess.Write))
            {
                var json = JsonConvert.SerializeObject(dtm);

                // Disposing the writer flushes the JSON into the part stream before the package is
                // closed.
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(json);
                }
            }

            package.Close();
        }
    }
}
