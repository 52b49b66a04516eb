/*
 * Opens Entity Framework contexts over a SQL Server Compact EPSG database file, locating the file
 * through an application setting and caching details of the most recently opened database in
 * GeodesyModel.
 */
using System;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.IO;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics
{
    public static class EPSGContextFactory
    {
        public static EPSGEntities EpsgContext()
        {
            // The setting is first tried as a path as given; if no file exists there it is treated
            // as a name inside the shared EPSG folder, and when it is missing there too an
            // ArgumentException is thrown.
            var dbFilePath = AppSettings.Get("epsgDbFileName", "EPSG-v9_9.sdf");
            if (!File.Exists(dbFilePath))
            {
                var wellKnownPath =
                    Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(
                                    Environment.SpecialFolder.CommonApplicationData),
                                    "Northwind Survey"), "Geodesy"), "EPSG");

                var fq = Path.Combine(wellKnownPath, dbFilePath);
                if (!File.Exists(fq))
                    throw new ArgumentException($"Unable to locate EPSG database {dbFilePath}");
                return EpsgContext(fq);
            }

            return EpsgContext(dbFilePath);
        }



        private static EPSGEntities EpsgContext(string dbFilePath)
        {
            var msSql = $"Data Source={dbFilePath};Persist Security Info=False;";

            // The entity connection string joins the embedded EPSG model metadata with a SQL
            // Server Compact 4.0 provider connection string that points at the file.
            var csStringBuilder = new EntityConnectionStringBuilder
            {
                Metadata = "res://*/EPSGModel.csdl|res://*/EPSGModel.ssdl|res://*/EPSGModel.msl",
                Provider = "System.Data.SqlServerCe.4.0",
                ProviderConnectionString = msSql
            };

            csStringBuilder.ToString();
            var csString = csStringBuilder.ConnectionString;

            var c = new EntityConnection(csString);
            var ctx = new EPSGEntities(c, true);

            // The version history is read only when the data source differs from the cached one,
            // so repeated contexts on the same file skip that query; an empty history leaves a
            // null date and an empty version number.
            if (GeodesyModel.EpsgDataSource != ctx.Database.Connection.DataSource)
            {
                GeodesyModel.EpsgDataSource = ctx.Database.Connection.DataSource;
                GeodesyModel.EpsgDataSourceFileName = Path.GetFileName(GeodesyModel.EpsgDataSource);

                var t = ctx.epsg_versionhistories.OrderByDescending(p => p.version_history_code).FirstOrDefault();
                GeodesyModel.EpsgVersionDate = t?.version_date;
                GeodesyModel.EpsgVersionNumber = t?.version_number ?? string.Empty;
            }

            return ctx;
        }
    }
}
