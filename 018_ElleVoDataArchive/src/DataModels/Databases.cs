/*
 * Two entity types for databases that implement IDatabase: archive databases, which are linked to
 * a station, and on-demand databases, which are not. Both store their minimum and maximum times in
 * datetime2 columns, and each assigned time passes through ToKindUtc. The connection string is not
 * mapped to a column. Code attaches it after loading through the WithConnectionString methods.
 * These methods change the instance in place and return it, so the call can be chained onto a
 * loaded entity.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.DatabaseConnection.Models;

namespace ElleVo.DataArchive.DataModels
{
    public class ArchiveDatabase : IDatabase
    {
        private DateTime minimumTimeUtc;
        private DateTime maximumTimeUtc;

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DatabaseName { get; set; }
        public virtual Station Station { get; set; }
        public ArchiveDatabaseState State { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime MinimumTimeUtc { get { return minimumTimeUtc; } set { minimumTimeUtc = value.ToKindUtc(); } }

        [Column(TypeName = "datetime2")]
        public DateTime MaximumTimeUtc { get { return maximumTimeUtc; } set { maximumTimeUtc = value.ToKindUtc(); } }
        
        [NotMapped]
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Only code inside this assembly can attach the connection string, and the same instance
        /// is returned rather than a new one.
        /// </summary>
        internal ArchiveDatabase WithConnectionString(string connectionString)
        {
            ConnectionString = connectionString;
            return this;
        }
    }

    public class OnDemandDatabase : IDatabase
    {
        private DateTime minimumTimeUtc;
        private DateTime maximumTimeUtc;

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DatabaseName { get; set; }
        public ArchiveDatabaseState State { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime MinimumTimeUtc { get { return minimumTimeUtc; } set { minimumTimeUtc = value.ToKindUtc(); } }

        [Column(TypeName = "datetime2")]
        public DateTime MaximumTimeUtc { get { return maximumTimeUtc; } set { maximumTimeUtc = value.ToKindUtc(); } }

        [NotMapped]
        public string ConnectionString { get; private set; }

        public OnDemandDatabase WithConnectionString(string connectionString)
        {
            ConnectionString = connectionString;
            return this;
        }

        /// <summary>
        /// Looks up the connection string by DatabaseName, so DatabaseName has to be set before
        /// this call; the result then goes through the string overload.
        /// </summary>
        public OnDemandDatabase WithConnectionString(IConnectionProvider connectionProvider)
        {
            return WithConnectionString(connectionProvider.GetConnectionString(DatabaseName));
        }
    }
}
