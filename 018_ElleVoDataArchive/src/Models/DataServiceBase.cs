/*
 * Provides the shared base for archive services: it builds an observation collector over the
 * chosen data sources, holds the current session and the cached database-size and disk-space
 * figures, and exposes events that derived services raise through the protected Notify methods. A
 * timer started in the constructor calls the abstract OnDoHouseKeeping every five minutes on a
 * thread-pool thread, so derived classes refresh the size fields there. Dispose stops the timer,
 * then disposes the collector, then cleans up any current session.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Sql;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Observations;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;

namespace ElleVo.DataArchive.Models
{
	public abstract class DataServiceBase : IDisposable
	{
		/// <summary>
		/// This is both the first delay and the period, so the first housekeeping run comes five
		/// minutes after construction, not at once.
		/// </summary>
		private static readonly TimeSpan HouseKeepingInterval = TimeSpan.FromMinutes(5);
		private const double MinDatabaseSizeLimit = 10;	// MB
		protected readonly IDatabaseServerManager serverManager;
		protected readonly ObservationCollectorService observationCollectorService;
		protected SessionBase currentSession;
		protected ServiceState serviceState;
		private readonly Timer houseKeepingTimer;
		protected double databaseSizeMB;
		protected double availableDiskSpaceMB;

	    /// <summary>
	    /// Archives every source from RealTimeObservationService whose Id appears in
	    /// config.DataSourceIds; an id with no matching source is skipped without error.
	    /// </summary>
	    protected DataServiceBase(DatabaseManagerBase databaseManager, IDatabaseServerManager serverManager, DataArchiveConfig config)
	        : this(databaseManager, serverManager, config, RealTimeObservationService.Instance.AllDataSources.Where(s => config.DataSourceIds.Contains(s.Id)))
	    {
	    }

	    protected DataServiceBase(DatabaseManagerBase databaseManager, IDatabaseServerManager serverManager, DataArchiveConfig config, IEnumerable<DataSource> dataSources)
		{
			DatabaseManager = databaseManager;
			this.serverManager = serverManager;
			Config = config;
			observationCollectorService = new ObservationCollectorService(dataSources, 
                config.DownSampleType, 
                config.MinSampleInterval);
		    // Only the Bookend strategy gets a trigger source; if no source has
		    // config.ObservationTriggerId, the collector is left without one.
		    if (config.DownSampleType == DecimationStrategyType.Bookend)
		    {
                // Set the data source to trigger storage of observations
		        var triggerSource = RealTimeObservationService.Instance.AllDataSources.FirstOrDefault(i => i.Id == config.ObservationTriggerId);
		        if (triggerSource != null)
		            observationCollectorService.WithDataSourceTrigger(triggerSource);
		    }
			serviceState = ServiceState.Stopped;
            // The timer is created after every field is assigned; Change starts it, and from then
            // on OnDoHouseKeeping can run at the same time as any other member.
            houseKeepingTimer = new Timer(OnDoHouseKeeping);
			houseKeepingTimer.Change(HouseKeepingInterval, HouseKeepingInterval);
		}

		public DatabaseManagerBase DatabaseManager { get; private set; }

		public DataArchiveConfig Config { get; private set; }

		public IEnumerable<IObservationCollector> ObservationCollectors => observationCollectorService.DataCollectors;

	    public double DatabaseSize => databaseSizeMB;

		public double AvailableDiskSpace => availableDiskSpaceMB;

		public SessionBase CurrentSession => currentSession;

		/// <summary>
		/// This dereferences CurrentSession, so reading it while no session is set throws
		/// NullReferenceException.
		/// </summary>
		public Session Session => CurrentSession.Session;

		public double GetDatabaseSizeInMb(string connectionString)
		{
			return serverManager.GetDatabaseSizeInMB(connectionString);
		}

		public async Task<double> GetDatabaseSizeInMbAsync(string connectionString)
		{
			return await serverManager.GetDatabaseSizeInMBAsync(connectionString);
		}

        public event EventHandler<EventArgs> DataWrittenToDatabase;

	    protected void NotifyDataWrittenToDatabase()
	    {
	        // The delegate is copied before the null check so a handler removed on another thread
	        // cannot cause a null call. Handler exceptions are swallowed here and in
	        // NotifyActiveDatabaseSizeChanged, but not in the other Notify methods. A throwing
	        // handler also stops later handlers in the list from running.
	        var handler = DataWrittenToDatabase;
	        if (handler != null)
	        {
	            try
	            {
	                handler(this, EventArgs.Empty);
	            }
	            catch { }
	        }
	    }

        public event EventHandler<EventArgs<double>> ActiveDatabaseSizeChanged;

	    protected void NotifyActiveDatabaseSizeChanged(double currentSizeMb)
	    {
	        var handler = ActiveDatabaseSizeChanged;
	        if (handler != null)
	        {
	            try
	            {
	                handler(this, new EventArgs<double>(currentSizeMb));
	            }
	            catch { }
	        }
	    }

	    public event EventHandler<EventArgs<AggregateException>> WriteError;

	    protected void NotifyWriteError(EventArgs<AggregateException> e)
	    {
	        WriteError?.Invoke(this, e);
	    }

	    public event EventHandler ErrorCleared;

	    protected void NotifyErrorCleared(EventArgs e)
	    {
	        ErrorCleared?.Invoke(this, e);
	    }

	    public event EventHandler DatabaseSizeQueried;

	    protected void NotifyDatabaseSizeQueried()
	    {
	        DatabaseSizeQueried?.Invoke(this, EventArgs.Empty);
	    }

        public void Dispose()
        {
            // The timer goes first so no new housekeeping callback starts while the collector and
            // session are torn down; a callback already running may still finish.
            houseKeepingTimer.Dispose();
			observationCollectorService.Dispose();
            currentSession?.Cleanup();
        }

        protected abstract void OnDoHouseKeeping(object state);
	}
}
