/*
 * Keeps the in-memory set of SQL-backed DTMs in step with the DTM database, and hands creation and
 * removal to the database services. LoadAsync must run first, because it stores the context
 * factory that every later call uses. It then wraps each database row as a SqlDtm, runs the base
 * Load, and runs a one-off export that appends DTM elevations to a wells CSV. The create and
 * remove calls build a fresh service around the stored factory on each call.
 */
namespace ElleVo.Surface.SqlSurface.Models
{
    using System;
    using System.ComponentModel.Composition;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlTypes;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media.Media3D;
    using ElleVo.Common;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore.DTM;
    using ElleVo.Surface.SqlSurface.BusinessLogic;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DatabaseContext;
    using ElleVo.Surface.SqlSurface.DomainModel;
    using Microsoft.SqlServer.Types;
    using Microsoft.WindowsAPICodePack.Shell;


    /// <summary>Access service for the DTM shape and grid.</summary>
    [Export(typeof(SqlDtmService))]
    internal class SqlDtmService : DtmProviderBase<SqlDtm>
    {
        /// <summary>Connection details for the DTM database.</summary>
        private IDbContextFactory<DtmContext> dtmContextFactory;


        /// <summary>Initializes a new instance of the SqlDtmService class.</summary>
        [ImportingConstructor]
        public SqlDtmService(IDtmService dtmService, IContourService contourProvider)
            : base(dtmService, contourProvider)
        {
        }


        /// <summary>
        /// Load the service asynchronously.  Must be called before any other work is done.
        /// </summary>
        /// <param name="dtmContextFactory">Connection details.</param>
        public async Task LoadAsync(IDbContextFactory<DtmContext> dtmContextFactory)
        {
            if (dtmContextFactory == null)
            {
                throw new ArgumentNullException();
            }

            this.dtmContextFactory = dtmContextFactory;

            using (var context = this.dtmContextFactory.Create())
            {
                if (await context.Dtms.AnyAsync())
                {
                    foreach (var dtm in context.Dtms)
                    {
                        // A row whose SqlDtm construction throws is skipped silently, so one bad
                        // record does not stop the others from loading.
                        try
                        {
                            var newDtm = new SqlDtm(dtm, dtmContextFactory);
                            this.AddDtm(newDtm);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            this.Load();
            // The wells export runs last, over the DTMs added above.
            this.TryUpdateSollalioWellsVerticalDatum();
        }


#pragma warning disable SA1311 // Variables must begin with lower case letter.
        private void TryUpdateSollalioWellsVerticalDatum()
        {
            try
            {
                string path = Path.Combine("Shared", "Data", "Auto_DTM_Query", "Guyana_Wells.csv");

                // The export runs at most once: it needs the source CSV and stops if the output
                // CSV already exists. Both paths are relative to the working directory.
                if (!File.Exists(path))
                {
                    return;
                }

                // If file exists, we've already updated Guyana DTM
                string newFilePath = Path.Combine("Shared", "Data", "Auto_DTM_Query", "Guyana_Wells_DTM.csv");

                if (File.Exists(newFilePath))
                {
                    return;
                }

                using (StreamReader sr = new StreamReader(path))
                {
                    using (StreamWriter sw = new StreamWriter(newFilePath))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            // Splits on commas that lie outside double quotes; for example,
                            // a,"b,c",d gives the three fields a, "b,c" and d.
                            string[] values = Regex.Split(line, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

                            try
                            {
                                // Only tabulate for asBuilt climate ("DrillingMethod == AsBuilt")
                                if (values[2].Contains("AsBuilt"))
                                {
                                    sw.Write(line);
                                    // Easting and northing are the last two fields, read with the
                                    // invariant culture so that a dot is always the decimal
                                    // separator.
                                    double easting_Guyana_UTM20N = double.Parse(values[values.Length - 2], CultureInfo.InvariantCulture);
                                    double northing_Guyana_UTM20N = double.Parse(values[values.Length - 1], CultureInfo.InvariantCulture);

                                    // Adds one column per loaded DTM, in Dtms order, holding the
                                    // queried elevation in metres to three decimals, such as
                                    // ,-1523.407.
                                    foreach (var dtm in this.Dtms)
                                    {
                                        var castDtm = (IQueryableDtm)dtm;
                                        var pos = (Projected2D)castDtm.HorizontalCrs.ToCoordinate(easting_Guyana_UTM20N, northing_Guyana_UTM20N, 0d);
                                        var depth = castDtm.QueryElevation(pos);
                                        sw.Write(string.Format(CultureInfo.InvariantCulture, ",{0:F3}", depth.Metres));
                                    }

                                    sw.Write($"\r\n");
                                }
                            }
                            catch
                            {
                                // A failing row, including one with fewer than three fields, gets
                                // a newline after whatever was already written for it and is
                                // traced by its first field.
                                sw.Write($"\r\n");
                                System.Diagnostics.Trace.WriteLine("Error determining elevation for: " + values[0]);
                            }
                        }

                        sw.WriteLine();
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error updating SOLLALIO Wells CSV with DTM depth: " + e.Message);
            }
        }
#pragma warning restore SA1311


        /// <summary>
        /// Creates the DTM through the database creation service and wraps the stored record in a
        /// SqlDtm bound to the same context factory.
        /// </summary>
        public override async Task<SqlDtm> CreateDtmAsync(DtmCreationSpec spec, IProgress<string> progress, CancellationToken cancellationToken)
        {
            var service = new DtmCreationService(this.dtmContextFactory);
            var returnedDtms = await service.CreateDtmAsync(spec, progress, cancellationToken);

            return new SqlDtm(returnedDtms, this.dtmContextFactory);
        }


        public async Task<SqlDtm> CreateDtmAsync(Dtm dtm, PackedGrid packedGrid)
        {
            var service = new DtmCreationService(this.dtmContextFactory);
            var newDtm = await service.CreateDtmAsync(dtm, packedGrid);

            return new SqlDtm(newDtm, this.dtmContextFactory);
        }


        /// <summary>
        /// Removes the record from the database first, then drops the in-memory DTM with the
        /// matching UniqueId. If no such DTM is loaded, only the database row is removed.
        /// </summary>
        public void RemoveDtm(DtmRemoveSpec spec)
        {
            var service = new DtmRemovalService(this.dtmContextFactory);
            var dtm = service.RemoveDtm(spec);
            var model = this.Dtms.FirstOrDefault(i => i.Id == dtm.UniqueId);
            if (model != null)
            {
                this.RemoveDtm(model as SqlDtm);
            }
        }
    }
}
