/*
 * Defines the Entity Framework context for one data archive database: a DbSet for each stored
 * entity type, fluent mappings that fix table names and relationships, and factory methods that
 * build an instance through CreateDbContext. Every constructed instance registers a
 * migrate-to-latest initializer, so the schema is brought up to the current migration the first
 * time the context touches the database. Proxies and lazy loading are off, so entities come back
 * as plain objects and related data must be loaded explicitly. CreateAsync only moves the
 * synchronous Create onto a thread-pool thread.
 */
using System.Data.Entity;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.Migrations.DataArchive;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.DataArchive.DataModels
{
    public class DataArchiveContext : DbContext
    {
        /// <summary>
        /// Builds the context through the shared CreateDbContext helper, handing it the connection
        /// provider, the database name unchanged and a predicate that asks whether any Session row
        /// exists; ProjectContext.Create, by contrast, derives its name before making the same
        /// call.
        /// </summary>
        public static DataArchiveContext Create(IConnectionProvider connectionProvider, string databaseName)
        {
            return CreateDbContext<DataArchiveContext>.Create(connectionProvider, databaseName, s => s.Sessions.Any());
        }

        public static Task<DataArchiveContext> CreateAsync(IConnectionProvider connectionProvider, string databaseName)
        {
            // Task.Run runs the whole blocking Create, including any connection work it does, on a
            // pool thread; the caller is freed while it waits, but no database I/O becomes truly
            // asynchronous, and any exception from Create surfaces when the task is awaited.
            return Task.Run(() => Create(connectionProvider, databaseName));
        }

        public DataArchiveContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            // With proxies and lazy loading off, navigation properties such as Session.Station
            // stay null unless loaded with Include or explicitly, and entities are not
            // change-tracking proxies, so edits are found by change detection at save time.
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = false;

            // EF keeps one initializer per context type, so every construction re-registers the
            // same one; passing true makes the migrator use this context's own connection rather
            // than a default one, and the migration runs on the context's first use, not here.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<DataArchiveContext, DataArchiveMigrationConfiguration>(true));
        }

        public DbSet<Station> Stations { get; set; }
        public DbSet<Session> Sessions { get; set; }
        
        public DbSet<ObservationType> ObservationTypes { get; set; }
        public DbSet<DataSource> DataSources { get; set; }

        public DbSet<Geographic2DObs> Geographic2DObs { get; set; }
        public DbSet<ElevationObs> ElevationObs { get; set; }
        public DbSet<HeadingObs> HeadingObs { get; set; }
        public DbSet<PitchRollObs> PitchRollObs { get; set; }
        public DbSet<VelocityHorizontalObs> VelocityHorizontalObs { get; set; }
        public DbSet<VelocityVerticalObs> VelocityVerticalObs { get; set; }

        public DbSet<AltitudeObs> AltitudeObs { get; set; }
        public DbSet<SurgeSwayObs> SurgeSwayObs { get; set; }
        public DbSet<HeaveObs> HeaveObs { get; set; }
        public DbSet<ForceObs> ForceObs { get; set; }
        public DbSet<OnePpsObs> OnePpsObs { get; set; }
        public DbSet<DistanceObs> DistanceObs { get; set; }
        public DbSet<AngleObs> AngleObs { get; set; }
        public DbSet<PressureObs> PressureObs { get; set; }
        public DbSet<YawObs> YawObs { get; set; }
        public DbSet<TemperatureObs> TemperatureObs { get; set; }

        public DbSet<IntegerObs> IntegerObs { get; set; }
        public DbSet<DoubleObs> DoubleObs { get; set; }
        public DbSet<UsblObs> UsblObs { get; set; }

        public DbSet<TotalStationObs> TotalStationObs { get; set; }

        public DbSet<SpeedObs> SpeedObs { get; set; }
        public DbSet<ConductivityObs> ConductivityObs { get; set; }
        public DbSet<RelativePositionObs> RelativePositionObs { get; set; }
        public DbSet<TorqueObs> TorqueObs { get; set; }

        public DbSet<BooleanObs> BooleanObs { get; set; }

        public DbSet<LinearVelocityObs> LinearVelocityObs { get; set; }
        public DbSet<LinearAccelerationObs> LinearAccelerationObs { get; set; }
        public DbSet<AngularVelocityObs> AngularVelocityObs { get; set; }
        public DbSet<AngularAccelerationObs> AngularAccelerationObs { get; set; }
        public DbSet<LeverArmObs> LeverArmObs { get; set; }
        public DbSet<DensityObs> DensityObs { get; set; }
        public DbSet<StringObs> StringObs { get; set; }
        public DbSet<TimeSpanObs> TimeSpanObs { get; set; }
        public DbSet<DistanceAngleObs> DistanceAngleObs { get; set; }

        public DbSet<EventObs> EventObs { get; set; }

        public DbSet<DataSentence> DataSentences { get; set; }
        public DbSet<PositionFix> PositionFixes { get; set; }
        public DbSet<PositionFixSession> PositionFixSessions { get; set; }
        public DbSet<PositionFixElement> PositionFixElements { get; set; }
        public DbSet<PositionFixWindow> PositionFixWindows { get; set; }
        public DbSet<PositionFixTarget> PositionFixTargets { get; set; }
        public DbSet<PositionFixDataSource> PositionFixDataSources { get; set; }

        public DbSet<FixQuery> FixQueries { get; set; }
        public DbSet<FixSource> FixSources { get; set; }
        public DbSet<Fix> Fixes { get; set; }
        public DbSet<FixImage> FixImages { get; set; }
        public DbSet<FixPosition> FixPositions { get; set; }

        public DbSet<Item> Items { get; set; }

        public DbSet<Models.UsblCalibration> UsblCalibrations { get; set; }
        public DbSet<Models.CalStation> CalStations { get; set; }
        public DbSet<Models.UsblCalReferenceSystem> UsblCalReferenceSystems { get; set; }
        public DbSet<Models.CalBeaconReference> CalBeaconReferences { get; set; }
        public DbSet<UsblObsEx> ModifiedUsblObsevations { get; set; }
        public DbSet<Models.CalSession> CalSessions { get; set; }

        /// <summary>
        /// Fluent mappings here override EF conventions; any change to table names, keys or
        /// relationships alters the model, so the DataArchive migrations used by the initializer
        /// must be kept in step with it.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Every Session must reference a Station, Station gets no collection back to its
            // sessions, and cascade delete is switched off, so a Station that still has sessions
            // cannot be deleted until those sessions are removed or moved.
            modelBuilder.Entity<Session>().HasRequired(s => s.Station).WithMany().WillCascadeOnDelete(false);

            // Each observation type is given an explicit table named exactly like its class, so
            // the name does not depend on EF's pluralizing convention and renaming a class does
            // not silently rename its table.
            modelBuilder.Entity<Geographic2DObs>().ToTable("Geographic2DObs");
            modelBuilder.Entity<ElevationObs>().ToTable("ElevationObs");
            modelBuilder.Entity<HeadingObs>().ToTable("HeadingObs");
            modelBuilder.Entity<PitchRollObs>().ToTable("PitchRollObs");
            modelBuilder.Entity<VelocityHorizontalObs>().ToTable("VelocityHorizontalObs");
            modelBuilder.Entity<VelocityVerticalObs>().ToTable("VelocityVerticalObs");
            modelBuilder.Entity<AltitudeObs>().ToTable("AltitudeObs");
            modelBuilder.Entity<SurgeSwayObs>().ToTable("SurgeSwayObs");
            modelBuilder.Entity<HeaveObs>().ToTable("HeaveObs");
            modelBuilder.Entity<ForceObs>().ToTable("ForceObs");
            modelBuilder.Entity<OnePpsObs>().ToTable("OnePpsObs");
            modelBuilder.Entity<DistanceObs>().ToTable("DistanceObs");
            modelBuilder.Entity<AngleObs>().ToTable("AngleObs");
            modelBuilder.Entity<PressureObs>().ToTable("PressureObs");
            modelBuilder.Entity<YawObs>().ToTable("YawObs");
            modelBuilder.Entity<TemperatureObs>().ToTable("TemperatureObs");
            modelBuilder.Entity<IntegerObs>().ToTable("IntegerObs");
            modelBuilder.Entity<DoubleObs>().ToTable("DoubleObs");
            modelBuilder.Entity<UsblObs>().ToTable("UsblObs");
            modelBuilder.Entity<TotalStationObs>().ToTable("TotalStationObs");
            modelBuilder.Entity<SpeedObs>().ToTable("SpeedObs");
            modelBuilder.Entity<ConductivityObs>().ToTable("ConductivityObs");
            modelBuilder.Entity<RelativePositionObs>().ToTable("RelativePositionObs");
            modelBuilder.Entity<TorqueObs>().ToTable("TorqueObs");
            modelBuilder.Entity<BooleanObs>().ToTable("BooleanObs");
            modelBuilder.Entity<LinearVelocityObs>().ToTable("LinearVelocityObs");
            modelBuilder.Entity<LinearAccelerationObs>().ToTable("LinearAccelerationObs");
            modelBuilder.Entity<AngularVelocityObs>().ToTable("AngularVelocityObs");
            modelBuilder.Entity<AngularAccelerationObs>().ToTable("AngularAccelerationObs");
            modelBuilder.Entity<LeverArmObs>().ToTable("LeverArmObs");
            modelBuilder.Entity<DensityObs>().ToTable("DensityObs");
            modelBuilder.Entity<StringObs>().ToTable("StringObs");
            modelBuilder.Entity<TimeSpanObs>().ToTable("TimeSpanObs");
            modelBuilder.Entity<DistanceAngleObs>().ToTable("DistanceAngleObs");

            // Fix and item tables are pinned to plural names, e.g. Fix maps to Fixes and FixQuery
            // to FixQueries.
            modelBuilder.Entity<FixQuery>().ToTable("FixQueries");
            modelBuilder.Entity<FixSource>().ToTable("FixSources");
            modelBuilder.Entity<Fix>().ToTable("Fixes");
            modelBuilder.Entity<FixImage>().ToTable("FixImages");
            modelBuilder.Entity<FixPosition>().ToTable("FixPositions");
            modelBuilder.Entity<Item>().ToTable("Items");

            modelBuilder.Entity<Models.UsblCalibration>().ToTable("UsblCalibrations");
            // The three calibration child types each require a parent UsblCalibration through the
            // UsblCalibrationId column and fill its Stations, ReferenceSystems or Beacons
            // collection; because these relationships are required, EF's default convention
            // cascades a calibration delete to these rows, and their table names are left to
            // convention, unlike UsblCalibrations.
            modelBuilder.Entity<Models.CalStation>()
                .HasRequired(s => s.UsblCalibration).WithMany(t => t.Stations)
                .HasForeignKey(s => s.UsblCalibrationId);
            modelBuilder.Entity<Models.UsblCalReferenceSystem>()
                .HasRequired(s => s.UsblCalibration).WithMany(t => t.ReferenceSystems)
                .HasForeignKey(s => s.UsblCalibrationId);
            modelBuilder.Entity<Models.CalBeaconReference>()
                .HasRequired(s => s.UsblCalibration).WithMany(t => t.Beacons)
                .HasForeignKey(s => s.UsblCalibrationId);

            base.OnModelCreating(modelBuilder);
        }
    }
}
