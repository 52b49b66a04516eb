namespace ElleVo.Surface.SqlSurface.BusinessLogic
{
    using System;
    using System.Data.Entity.Infrastructure;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media.Media3D;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore.DTM;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DatabaseContext;
    using ElleVo.Surface.SqlSurface.DomainModel;


    /// <summary>Write a DTM and its associated grid into the DTM database.</summary>
    internal class DtmCreationService : DtmCreationServiceBase
    {
        private readonly IDbContextFactory<DtmContext> dtmContextFactory;


        /// <summary>Initializes a new instance of the DtmCreationService class.</summary>
        /// <param name="dtmContextFactory">Connection details.</param>
        public DtmCreationService(IDbContextFactory<DtmContext> dtmContextFactory)
        {
            if (dtmContextFactory == null)
            {
                throw new ArgumentNullException();
            }

            this.dtmContextFactory = dtmContextFactory;
        }


        /// <summary>Performs the work for a DTM creation.</summary>
        /// <param name="dtmToCreate">DTM creation parameters.</param>
        /// <returns>The stored DTM.</returns>
        public async Task<Dtm> CreateDtmAsync(DtmCreationSpec dtmToCreate, IProgress<string> progress, CancellationToken cancellationToken)
        {
            if (dtmToCreate == null)
            {
                throw new ArgumentNullException();
            }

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
            };

            PackedGrid grid;

            // The grid comes either from a caller-supplied builder or from the raw points.
            if (dtmToCreate.CreateGridAsync != null)
            {
                progress?.Report("Creating grid.");
                var packedResult = await dtmToCreate.CreateGridAsync.Invoke(progress, cancellationToken, 0.05, 16);
                dtm.NumPoints = packedResult.PointCount;
                dtm.MinZ = packedResult.MinZ;
                dtm.MaxZ = packedResult.MaxZ;
                grid = packedResult.PackedGrid;
            }
            else
            {
                progress?.Report("Creating grid.");
                var points = (dtmToCreate.Points ?? Enumerable.Empty<Point3D>()).ToList();
                var verticalCrs = Geodesy.Instance.AvailableVerticalCrs.FirstOrDefault(s => s.CrsCode == dtm.VertSRID) ?? Geodesy.Instance.VerticalCrs;
                var gridTask = PackedGridFactory.CreateInMemoryFromPointsAsync(points, dtmToCreate.GridSpacing, dtmToCreate.GridSpacing, 0.05, verticalCrs, 1.0);

                // Points with NaN Z take no part in the count or the Z range.
                var valid = points.Where(p => !double.IsNaN(p.Z)).ToList();
                dtm.NumPoints = valid.Count;
                dtm.MinZ = valid.Count > 0 ? valid.Min(p => p.Z) : double.MaxValue;
                dtm.MaxZ = valid.Count > 0 ? valid.Max(p => p.Z) : double.MinValue;
                grid = await gridTask;
            }

            cancellationToken.ThrowIfCancellationRequested();

            progress?.Report("Storing DTM.");
            return await CreateDtmAsync(dtm, grid);
        }


        /// <summary>
        /// Stores the DTM record with the grid as its grid data; the extents and grid spacing are
        /// taken from the grid.
        /// </summary>
        /// <returns>The stored DTM, with its database id set.</returns>
        public async Task<Dtm> CreateDtmAsync(Dtm dtm, PackedGrid grid)
        {
            if (dtm == null || grid == null)
            {
                throw new ArgumentNullException();
            }

            dtm.MinX = grid.MinX;
            dtm.MaxX = grid.MinX + (grid.CellCountX * grid.CellSizeX);
            dtm.MinY = grid.MinY;
            dtm.MaxY = grid.MinY + (grid.CellCountY * grid.CellSizeY);
            dtm.GridSpacing = Math.Max(grid.CellSizeX, grid.CellSizeY);
            dtm.RevisionDate = DateTime.UtcNow;

            using (var memoryStream = new MemoryStream())
            {
                grid.Save(memoryStream, false);
                dtm.GridData = memoryStream.ToArray();
            }

            using (var context = this.dtmContextFactory.Create())
            {
                context.Dtms.Add(dtm);
                await context.SaveChangesAsync();
            }

            return dtm;
        }
    }
}
