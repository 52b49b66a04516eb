namespace ElleVo.Surface.SqlSurface.Models
{
    using System;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;
    using System.IO;
    using Microsoft.SqlServer.Types;
    using ElleVo.Surface.SqlSurface.BusinessLogic;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DatabaseContext;
    using ElleVo.Surface.SqlSurface.DomainModel;



    /// <summary>Query surface.</summary>
    public class SqlDtm : DtmBase
    {
        /// <summary>Context factory for the DTM database.</summary>
        private readonly IDbContextFactory<DtmContext> dtmContextFactory;

        /// <summary>Cached version of the connection string.</summary>
        /// <remarks>
        /// Only initialized the first time that GetConnectionString is called.  The expectation is
        /// that it should never change so caching it is safe.
        /// </remarks>
        private string connectionString;


        /// <summary>Initializes a new instance of the SqlDtm class.</summary>
        /// <param name="dtm">Internal value.</param>
        /// <param name="dtmContextFactory">Connection details.</param>
        internal SqlDtm(Dtm dtm, IDbContextFactory<DtmContext> dtmContextFactory)
            : base(dtm)
        {
            if (dtm == null)
            {
                throw new ArgumentNullException();
            }

            if (dtmContextFactory == null)
            {
                throw new ArgumentNullException();
            }

            this.dtmContextFactory = dtmContextFactory;
        }


        /// <summary>
        /// Decodes the named column's bytes as a SqlGeometry in its binary form. The column stream
        /// is closed once the geometry has been read.
        /// </summary>
        private static SqlGeometry ReadSqlGeometry(SqlDataReader reader, string columnName)
        {
            var sqlBytes = reader.GetSqlBytes(reader.GetOrdinal(columnName));

            var sqlGeom = new SqlGeometry();
            using (var stream = sqlBytes.Stream)
            {
                sqlGeom.Read(new BinaryReader(stream));
            }

            return sqlGeom;
        }


        private string GetConnectionString()
        {
            // An empty cached value counts as unset, so a factory that reports an empty connection
            // string is asked again on every call.
            if (string.IsNullOrEmpty(this.connectionString))
            {
                // The context is created only to read its connection string and is disposed
                // straight away.
                using (var context = this.dtmContextFactory.Create())
                {
                    this.connectionString = context.Database.Connection.ConnectionString;
                }
            }

            return this.connectionString;
        }


        /// <summary>Updates the grid.</summary>
        internal override void UpdateDtm(DtmUpdateSpec spec)
        {
            var service = new DtmUpdateService(this.dtmContextFactory);
            // The stored record replaces the wrapped one before listeners are notified, so
            // handlers see the updated values.
            this.dtm = service.UpdateDtm(spec);
            this.NotifyChanged();
        }
    }
}
