/*
 * Entity Framework context over beacons, geographic locations and LBL arrays. Code outside the
 * class gets one only through LocalDB, which points at a per-project LocalDB database file under
 * the working directory and gives four entity types their own table names.
 */
using System;
using System.Data.Entity;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.DataAccess
{
    public class BeaconContext : DbContext
    {
        public DbSet<Beacon> Beacons { get; set; }
        public DbSet<Geographic3DLocation> GeoLocations { get; set; }
        public DbSet<LblArray> LblArrays { get; set; }

        /// <summary>
        /// Factory method for the DB using LocalDB in the user project file.
        /// </summary>
        /// <returns></returns>
        public static BeaconContext LocalDB()
        {
            // The path is relative to Environment.CurrentDirectory, so the database location
            // follows the process's working directory. The folder is created first if it is
            // missing, so the attach path always has a parent folder.
            string rootFolder = System.IO.Path.Combine(System.Environment.CurrentDirectory, Common.Config.LocalDataProjectFolder);

            if (!System.IO.Directory.Exists(rootFolder))
                System.IO.Directory.CreateDirectory(rootFolder);

            string fileName = "Beacons" + ".mdf";

            string filePath = System.IO.Path.Combine(rootFolder, fileName);

            // Initial Catalog joins the project name with "-Beacons" (project "Survey1" gives
            // catalog "Survey1-Beacons" and file ".../Beacons.mdf"). The file path is quoted so
            // paths with spaces stay whole, and MultipleActiveResultSets lets several readers stay
            // open on one connection.
            string connectionString = @"Data Source=(LocalDB)\v11.0;" +
                                        "Initial Catalog=" + Common.Config.ProjectName + "-Beacons" + ";" +
                                        "AttachDbFilename=" + "\"" + filePath + "\";" +
                                        "Integrated Security=True;MultipleActiveResultSets=True";

            return new BeaconContext(connectionString);
        }


        /// <summary>
        /// Private, so code outside this class obtains a context only through LocalDB.
        /// </summary>
        private BeaconContext(string connectionString)
            : base(connectionString)
        {
        }


        private BeaconContext(System.Data.Common.DbConnection existingConnection, bool contextOwnsConnection) 
            : base(existingConnection, contextOwnsConnection)
        {

        }



        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Sets explicit table names for these four entity types instead of the names Entity
            // Framework would derive.
            modelBuilder.Entity<Compatt6>().ToTable("Compatt6s");
            modelBuilder.Entity<Compatt5>().ToTable("Compatt5s");
            modelBuilder.Entity<HprBeacon>().ToTable("HprBeacons");
            modelBuilder.Entity<SstBeacon>().ToTable("SstBeacons");

        }
    }
}
