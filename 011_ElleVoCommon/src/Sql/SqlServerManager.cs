/*
 * Runs administrative queries and commands against SQL Server; every method that talks to the
 * server opens its own connection from the string it is given and disposes it before returning, so
 * no state is kept between calls. Many methods read the target database from the string's Initial
 * Catalog, then clear it so the session opens on the login's default database, which lets them
 * inspect or alter a database that is offline or absent. Database and file names spliced into SQL
 * text are escaped by doubling ']' or a single quote, while names used as values go in as
 * parameters. RebuildIndexes combines GetFragmentedTables and RebuildIndex to rebuild only tables
 * above a fragmentation threshold.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Sql
{
    public class SqlServerManager: IDatabaseServerManager
    {
        /// <summary>
        /// Any failure, while opening or while running the trivial query, is swallowed and reported
        /// as false, so an unreachable server, bad credentials and a missing database all look the
        /// same.
        /// </summary>
        public async Task<bool> IsServerOnlineAsync(string connectionString )
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    await connection.OpenAsync();
                    var commandSql = "select 1";
                    using (var command = new SqlCommand(commandSql, connection))
                    {
                        await command.ExecuteScalarAsync();
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        public async Task<IList<string>> GetDatabaseNamesAsync(string connectionString, string nameFilter = null)
        {
            // database_id values 1 to 4 are the system databases master, tempdb, model and msdb,
            // so only user databases are listed.
            string commandString = "SELECT name FROM sys.databases d WHERE d.database_id > 4";
            if (nameFilter != null && !nameFilter.IsNullOrWhiteSpace())
            {
                // nameFilter is appended verbatim after the name column, so it must be a complete
                // predicate tail such as "LIKE 'Arch%'"; a null, empty or whitespace filter keeps
                // the unfiltered query.
                commandString = string.Format("SELECT name FROM sys.databases d WHERE d.database_id > 4 and name {0}", nameFilter);
            }
          
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

            // Clearing the catalog connects to the login's default database, so listing works even
            // when the database named in the string does not exist.
            builder.InitialCatalog = string.Empty;
            using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                await conn.OpenAsync();
                var reader = await cmd.ExecuteReaderAsync();
                List<string> databaseNames = new List<string>();
                while (reader.Read())
                {
                    databaseNames.Add(reader["name"].ToString());
                }
                return databaseNames;
            }
        }

        public async Task<IList<string>> GetDatabaseTableNamesAsync(string connectionString, string nameFilter = null)
        {
            // Only base tables are listed, not views; the filter is appended verbatim the same way
            // as in GetDatabaseNamesAsync, e.g. "LIKE 'Log%'".
            string commandString = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'";
            if (nameFilter != null && !nameFilter.IsNullOrWhiteSpace())
            {
                commandString = commandString + string.Format(" AND TABLE_NAME {0}", nameFilter);
            }

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

            builder.InitialCatalog = string.Empty;
            // The connection uses the original string, so INFORMATION_SCHEMA is read in the
            // database that string names.
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                await conn.OpenAsync();
                var reader = await cmd.ExecuteReaderAsync();
                List<string> databaseNames = new List<string>();
                while (reader.Read())
                {
                    databaseNames.Add(reader["TABLE_NAME"].ToString());
                }
                return databaseNames;
            }
        }

        public bool DatabaseExists(string connectionString)
        {
            // db_id returns NULL for an unknown name, which is how absence is detected; running
            // from the default database keeps Open from failing when the target is missing.
            string commandString = "SELECT db_id(@DBNAME)";
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

            var dbName = builder.InitialCatalog;
            builder.InitialCatalog = string.Empty;
            using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                cmd.Parameters.Add("@DBNAME", SqlDbType.VarChar);
                cmd.Parameters["@DBNAME"].Value = dbName;
                conn.Open();
                var reader = cmd.ExecuteReader();
                reader.Read();
                return !reader.IsDBNull(0);
            }
        }

        public bool IsDatabaseOnline(string connectionString)
        {
            // In sys.databases, state 0 means ONLINE. The name is matched with LIKE, so '%' or '_'
            // in it act as wildcards; if no row matches, reading the state column throws rather
            // than returning false.
            string commandString = "SELECT state FROM sys.databases db WHERE db.name like @DBNAME";
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

            var dbName = builder.InitialCatalog;
            builder.InitialCatalog = string.Empty;
            using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                cmd.Parameters.Add("@DBNAME", SqlDbType.VarChar);
                cmd.Parameters["@DBNAME"].Value = dbName;
                conn.Open();
                var reader = cmd.ExecuteReader();
                reader.Read();
                byte state = (byte)reader["state"];
                return state == 0;
            }
        }

        public bool SetDatabaseOffline(string connectionString)
        {
            // USE master moves the session out of the target database, and ROLLBACK IMMEDIATE
            // rolls back open transactions and disconnects other sessions instead of waiting; a
            // name like A]B becomes [A]]B] so it stays inside its brackets.
            string commandString = "use master " + "ALTER DATABASE [{0}] SET OFFLINE WITH ROLLBACK IMMEDIATE";
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            var dbname = builder.InitialCatalog;
            builder.InitialCatalog = string.Empty;
            string cmdstr = string.Format(commandString, dbname.Replace("]", "]]"));
            using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(cmdstr, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
                return true;
            }
        }

        public bool SetDatabaseOnline(string connectionString)
        {
            // Same pattern without ROLLBACK IMMEDIATE, since an offline database has no sessions
            // to end; like SetDatabaseOffline it returns true whenever no exception is thrown.
            string commandString = "use master " + "ALTER DATABASE [{0}] SET ONLINE";
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            var dbname = builder.InitialCatalog;
            builder.InitialCatalog = string.Empty;
            string cmdstr = string.Format(commandString, dbname.Replace("]", "]]"));
            using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(cmdstr, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
                return true;
            }
        }

        public void ShrinkDatabase(string connectionString, string dbname)
        {
            // dbname is escaped two ways: ']' doubled inside the USE brackets and the single quote
            // doubled inside the N'...' literal, so O'B]x gives use [O'B]]x] and N'O''B]x'. The
            // database shrunk is dbname, not the catalog in the connection string.
            string commandString = "use [" + (dbname ?? string.Empty).Replace("]", "]]") + "] DBCC SHRINKDATABASE(N'" + (dbname ?? string.Empty).Replace("'", "''") + "' );";
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            var dbnameString = builder.InitialCatalog;
            builder.InitialCatalog = string.Empty;
            string cmdstr = string.Format(commandString, dbnameString);
            using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(cmdstr, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public double GetDatabaseSizeInMB(string connectionString)
        {

            // sp_spaceused reports on the session's current database, so the connection string's
            // catalog decides which database is measured.
            using (SqlConnection conn = new SqlConnection(connectionString)) 
            using (SqlCommand cmd = new SqlCommand("sp_spaceused", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                conn.Open();
                SqlDataReader rdr = cmd.ExecuteReader();
                rdr.Read();
                // database_size is text such as "25.69 MB"; dropping the last two characters
                // leaves "25.69 ", which parses with invariant culture to 25.69 because trailing
                // white space is accepted.
                string dbsize = (string)rdr["database_size"];
                return Convert.ToDouble(dbsize.Substring(0, dbsize.Length - 2), CultureInfo.InvariantCulture);
            }
        }

        public async Task<double> GetDatabaseSizeInMBAsync(string connectionString)
        {

            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand("sp_spaceused", conn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                conn.Open();
                // Same query and parsing as GetDatabaseSizeInMB, with only the reader call
                // awaited.
                SqlDataReader rdr = await cmd.ExecuteReaderAsync();
                rdr.Read();
                string dbsize = (string)rdr["database_size"];
                return Convert.ToDouble(dbsize.Substring(0, dbsize.Length - 2), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// One entry per index rather than per table: TableName is the bracketed schema and table
        /// name and Amount is avg_fragmentation_in_percent, so a table with several indexes can
        /// appear several times.
        /// </summary>
        public class Fragmentation
        {
            public string TableName { get; set; }

            public double Amount { get; set; }
        }

        public List<Fragmentation> GetFragmentedTables(string connectionString)
        {
            // DB_ID() with NULL object, index and partition covers every index in the current
            // database, and rows come back most fragmented first.
            string commandString = @"SELECT dbschemas.[name] as 'Schema',
dbtables.[name] as 'Table',
dbindexes.[name] as 'Index',
indexstats.avg_fragmentation_in_percent,
indexstats.page_count
FROM sys.dm_db_index_physical_stats (DB_ID(), NULL, NULL, NULL, NULL) AS indexstats
INNER JOIN sys.tables dbtables on dbtables.[object_id] = indexstats.[object_id]
INNER JOIN sys.schemas dbschemas on dbtables.[schema_id] = dbschemas.[schema_id]
INNER JOIN sys.indexes AS dbindexes ON dbindexes.[object_id] = indexstats.[object_id]
AND indexstats.index_id = dbindexes.index_id
WHERE indexstats.database_id = DB_ID()
ORDER BY indexstats.avg_fragmentation_in_percent desc";
            var result = new List<Fragmentation>();
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                conn.Open();
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Schema and table are each bracketed with ']' doubled, e.g. dbo and Order]s
                    // give [dbo].[Order]]s], ready to splice into ALTER INDEX.
                    string tableName = "[" + reader.GetString(0).Replace("]", "]]") + "].[" + reader.GetString(1).Replace("]", "]]") + "]";
                    double amount = reader.GetDouble(3);
                    result.Add(new Fragmentation { TableName = tableName, Amount = amount });
                }
            }
            return result;
        }

        public void RebuildIndexes(string connectionString, double threshold=60, int fillFactor=80)
        {
            // Only values strictly above threshold trigger a rebuild: with the default 60, 60.0 is
            // skipped and 60.1 rebuilt. Because entries are per index and each rebuild covers all
            // indexes, a table can be rebuilt once per qualifying index.
            Trace.WriteLine(string.Format("Checking Index fragmentation on archive database tables. Rebuild threshold: {0}. FillFactor {1}",threshold, fillFactor));
            IList<Fragmentation> fragmentations = GetFragmentedTables(connectionString);
            foreach (var fragmentation in fragmentations)
            {
                if (fragmentation.Amount > threshold)
                {
                    Trace.WriteLine(string.Format("{0} fragmented {1:F1}. Rebuilding.", fragmentation.TableName, fragmentation.Amount));
                    RebuildIndex(connectionString, fragmentation.TableName, fillFactor);
                }
            }
        }

        public void RebuildIndex(string connectionString, string table, int fillFactor = 80)
        {
            // table is inserted verbatim and must already be a quoted name like those from
            // GetFragmentedTables. FILLFACTOR sets how full each leaf page is left, SORT_IN_TEMPDB
            // does the sort in tempdb, and STATISTICS_NORECOMPUTE turns off automatic statistics
            // updates for those indexes.
            string commandString = string.Format(@"ALTER INDEX ALL ON {0}
                REBUILD WITH(FILLFACTOR = {1}, SORT_IN_TEMPDB = ON,
                    STATISTICS_NORECOMPUTE = ON)", table, fillFactor);

            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public DateTime GetDatabaseLastAccessedTime(string connectionString)
        {
            var database = new SqlConnectionStringBuilder(connectionString).InitialCatalog;
            // For each database the subquery takes the latest seek, scan, lookup or update time
            // over its index usage rows; the left join keeps databases with no usage rows, whose
            // last_access is then NULL. These usage statistics are cleared when the server
            // restarts.
            string commandString = @"SELECT name, last_access =(select X1= max(LA.xx)
from ( 
select xx = max(last_user_seek)
where max(last_user_seek) is not null
union all
select xx = max(last_user_scan)
where max(last_user_scan)is not null
union all
select xx = max(last_user_lookup)
where max(last_user_lookup) is not null
union all
select xx =max(last_user_update)
where max(last_user_update) is not null) LA)
FROM master.dbo.sysdatabases sd
left outer join sys.dm_db_index_usage_stats s
on sd.dbid= s.database_id
where sd.name like @DBNAME
group by sd.name";

            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                cmd.Parameters.Add("@DBNAME", SqlDbType.VarChar);
                cmd.Parameters["@DBNAME"].Value = database;
                conn.Open();
                var reader = cmd.ExecuteReader();
                reader.Read();
                // NULL, meaning no recorded use, becomes DateTime.MinValue; if no database matched
                // the LIKE pattern, reading the column throws instead.
                if(reader["last_access"]==DBNull.Value)
                {
                    return DateTime.MinValue;
                }

                return Convert.ToDateTime(reader["last_access"]);
            }


        }

        public double GetAvailableDiskSpace(string connectionString)
        {
            // xp_fixeddrives lists each fixed drive letter with its free megabytes, and each file
            // of the database is joined to a drive by the first character of its physical path.
            // Only the first returned file is read, so its drive alone is reported.
            string commandString = @"
declare @Drive table(DriveName char, FreeSpaceInMegabytes int)
insert @Drive execute xp_fixeddrives

select 
    mas.type_desc FileType, 
    mas.name FileName, 
    mas.physical_name PhysicalFileName, 
    mas.size * 8 / 1024 FileSizeInMegabytes,
    drv.DriveName, 
    drv.FreeSpaceInMegabytes
from sys.master_files mas
    left join @Drive drv on
        left(mas.physical_name, 1) = drv.DriveName
where database_id = db_id(@DBNAME)";

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

            var dbname = builder.InitialCatalog;
            builder.InitialCatalog = string.Empty;
            using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                cmd.Parameters.Add("@DBNAME", SqlDbType.VarChar);
                cmd.Parameters["@DBNAME"].Value = dbname;
                conn.Open();
                var reader = cmd.ExecuteReader();
                reader.Read();
                var freeSpaceObj =reader["FreeSpaceInMegabytes"];
                // -1 means that file's path did not start with a listed drive letter, e.g. a UNC
                // path; when the database does not exist there are no rows and the read throws.
                if (freeSpaceObj is DBNull)
                {
                    return -1;
                }
                return Convert.ToDouble(freeSpaceObj);
            }
        }



        public void AttachDatabase(string connectionString, string dbName, string fileName)
        {
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();
                // Moves the session to master so the later command does not run from inside the
                // database it acts on.
                using (var sqlCommand = new SqlCommand("USE master", sqlConnection))
                {
                    sqlCommand.ExecuteNonQuery();
                }

                // FOR ATTACH registers an existing data file under dbName; the name is
                // bracket-escaped and the path quote-escaped, so C:\O'B.mdf becomes 'C:\O''B.mdf'.
                using (var sqlCommand = new SqlCommand(string.Format(
                                                           "CREATE DATABASE [{0}] ON (FILENAME = '{1}') FOR ATTACH",
                                                           (dbName ?? string.Empty).Replace("]", "]]"), (fileName ?? string.Empty).Replace("'", "''")), sqlConnection))
                {
                    sqlCommand.ExecuteNonQuery();
                }
            }
        }

        public void DetachDatabase(string connectionString, string dbName)
        {
            using (SqlConnection sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                using (var sqlCommand = new SqlCommand("USE master", sqlConnection))
                {
                    sqlCommand.ExecuteNonQuery();
                }

                using (var sqlCommand = new SqlCommand("sp_detach_db", sqlConnection))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@dbname", dbName);
                    // @skipchecks true skips updating statistics before the detach. Other sessions
                    // using the database make the detach fail; BreakConnections ends them by
                    // taking the database offline.
                    sqlCommand.Parameters.AddWithValue("@skipchecks", "true");
                    sqlCommand.ExecuteNonQuery();
                }
            }
        }


        public void BreakConnections(string connectionString, string dbName)
        {
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                using (var sqlCommand = new SqlCommand("USE master", sqlConnection))
                {
                    sqlCommand.ExecuteNonQuery();
                }

                // Unlike SetDatabaseOffline, the name is given separately from the connection
                // string, and the database stays offline afterwards until SetDatabaseOnline.
                using (var sqlCommand =
                    new SqlCommand(string.Format("ALTER DATABASE [{0}] SET  OFFLINE WITH ROLLBACK IMMEDIATE", (dbName ?? string.Empty).Replace("]", "]]")),
                                   sqlConnection))
                {
                    sqlCommand.ExecuteNonQuery();
                }
            }
        }

        public void DropDatabase(string connectionString, string dbName)
        {
            // Runs from whatever database the connection string selects; SQL Server refuses to
            // drop the database the session is currently using.
            string commandString = "DROP DATABASE [" + (dbName ?? string.Empty).Replace("]", "]]") + "]";
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This manager holds no configuration of its own: every other operation is given the
        /// target through its connection string. With no database named, there is nothing to
        /// create, so callers must create databases through AttachDatabase or their own context.
        /// </summary>
        public void CreateDatabase()
        {
            throw new NotSupportedException("SqlServerManager has no configured database to create; name the database in a connection string.");
        }

        public IEnumerable<string> GetUserPermissions(string connectionString)
        {
            // The catalog is cleared, so the permissions are evaluated from the login's default
            // database; each row's first column is one permission name.
            string commandString = "select permission_name from sys.fn_my_permissions('','')";

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

            builder.InitialCatalog = string.Empty;
            using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
            using (SqlCommand cmd = new SqlCommand(commandString, conn))
            {
                List<string> result = new List<string>();
                conn.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(reader.GetString(0));
                    }
                }

                return result;
            }
        }
    }
}
