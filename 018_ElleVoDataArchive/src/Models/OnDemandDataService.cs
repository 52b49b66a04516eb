/*
 * Runs an archive session against one on-demand database chosen by id. StartAsync looks the
 * database up, activates it, creates and initializes a session wired to the shared observation
 * collector, and subscribes to its events. StopAsync unsubscribes, cleans up and finalizes that
 * session, then clears it. Session events are forwarded as the base-class events, and every
 * reported database update stamps the database's last-updated time. Housekeeping reads the current
 * session's database size and free disk space.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using ElleVo.Common.Events;
using ElleVo.Common.Time;
using ElleVo.Common.Sql;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Observations;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;

namespace ElleVo.DataArchive.Models
{
	public class OnDemandDataService : DataServiceBase, IOnDemandDataService
	{
		public OnDemandDataService(OnDemandDatabaseManager onDemandDatabaseManager, IDatabaseServerManager serverManager, DataArchiveConfig config) : 
			base(onDemandDatabaseManager, serverManager, config)
		{
			OnDemandDatabaseManager = onDemandDatabaseManager;
		}

        public OnDemandDataService(OnDemandDatabaseManager onDemandDatabaseManager, IDatabaseServerManager serverManager, DataArchiveConfig config, IEnumerable<DataSource> dataSources) : 
            base(onDemandDatabaseManager, serverManager, config, dataSources)
        {
            OnDemandDatabaseManager = onDemandDatabaseManager;
        }

		public OnDemandDatabaseManager OnDemandDatabaseManager { get; private set; }

		/// <summary>
		/// Returns the new session's id; an unknown databaseId throws InvalidOperationException
		/// after serviceState has already become Starting.
		/// </summary>
		public async Task<int> StartAsync(int databaseId)
		{	
			/*
			 * Start a new data-archive session.
			*/
		    serviceState = ServiceState.Starting;

            var sw = Stopwatch.StartNew();
            var onDemandDatabase = await OnDemandDatabaseManager.GetDatabaseAsync(databaseId);

            if (onDemandDatabase == null)
		        throw new InvalidOperationException("On demand database ID not found: " + databaseId);

            sw.Stop();
		    sw.Restart();
            // The order is activate, then create and initialize the session, then subscribe, so
            // events are only handled for a session whose InitializeAsync has completed.
            OnDemandDatabaseManager.ActivateDatabase(onDemandDatabase.Id);

		    sw.Stop();
		    sw.Restart();
		    var session = await CreateOnDemandSessionAsync(onDemandDatabase);

		    sw.Stop();
		    sw.Restart();
		    await SetupCurrentSession(session);

		    sw.Stop();

		    serviceState = ServiceState.Started;
		    return session.Session.Id;
        }

        public async Task<DateTime?> StopAsync()
		{
			/*
			 * Stops the capture process in this service.
			 * Also invokes flush and finalize operations on the current session
			*/
			if (serviceState != ServiceState.Started)
				return null;
			// Only a Started service gets here, since any other state returned null above, so a
			// second StopAsync call does nothing.
			serviceState = ServiceState.Stopping;
			
			// Finalize the current session
			await CleanupSession(currentSession);
			// The end time is read after finalization and before the field is cleared, since after
			// that no reference to the session remains here.
			var endTimeUtc = currentSession.Session.UtcEndTime;

			currentSession = null;
			serviceState = ServiceState.Stopped;

			return endTimeUtc;
		}

		private async Task<OnDemandSession> CreateOnDemandSessionAsync(OnDemandDatabase onDemandDatabase)
		{
			var session = new OnDemandSession(
				onDemandDatabase, 
				OnDemandDatabaseManager.ConnectionProvider,  
				observationCollectorService);
			await session.InitializeAsync();

            Trace.WriteLine($"Create session {session.Session.Id} in {session.OnDemandDatabase.DatabaseName}");
			return session;
		}

		private async Task SetupCurrentSession(OnDemandSession onDemandSession)
		{
			currentSession = onDemandSession;
			currentSession.DatabaseUpdated += OnCurrentSessionUpdated;
		    currentSession.WriteError += OnCurrentSessionWriteError;
		    currentSession.ErrorCleared += OnCurrentSessionErrorCleared;
		}

        /// <summary>
        /// Returns -1 when no session is running.
        /// </summary>
        public int SessionId => currentSession == null ? -1 : currentSession.Session.Id;

        private void OnCurrentSessionUpdated(object sender, EventArgs e)
		{
			var onDemandSession = sender as OnDemandSession;
			// Updates raised by anything other than an OnDemandSession are ignored.
			if (onDemandSession == null)
				return;

		    var utcNow = TimeController.UtcNow;
            OnDemandDatabaseManager.UpdateDatabaseLastUpdated(onDemandSession.OnDemandDatabase.Id, utcNow);
            NotifyDataWrittenToDatabase();
		}

	    private void OnCurrentSessionWriteError(object sender, EventArgs<AggregateException> e)
	    {
	        NotifyWriteError(e);
	    }

	    private void OnCurrentSessionErrorCleared(object sender, EventArgs e)
	    {
	        NotifyErrorCleared(e);
	    }

	    private async Task CleanupSession(SessionBase session)
		{
			if (session != null)
			{
				session.DatabaseUpdated -= OnCurrentSessionUpdated;
				session.Cleanup();
				// FinalizeAsync failures are only traced, so StopAsync still completes and clears
				// the session.
				try
				{
					await session.FinalizeAsync();
				}
				catch
				{
					Trace.WriteLine("FinalizeAsync failed");
				}
				Trace.WriteLine($"Finalize session {session.Session.Id} in {session.DatabaseName}");
			}
		}
        
		protected override void OnDoHouseKeeping(object state)
		{
			try
			{
				// The field is copied to a local because StopAsync can null it on another thread
				// while this timer callback runs.
				var session = currentSession;
				if (session != null)
				{
					databaseSizeMB = GetDatabaseSizeInMb(session.ConnectionString);
                    NotifyDatabaseSizeQueried();

					availableDiskSpaceMB = serverManager.GetAvailableDiskSpace(session.ConnectionString);
					Trace.WriteLine($"SQL Server available disk space is {availableDiskSpaceMB} MB");
				}
			}
			catch (Exception e)
			{
				// Any failure is traced and dropped; values not yet updated in this run keep their
				// previous numbers until the next five-minute run.
				Trace.WriteLine($"Exception performing database service housekeeping: {e.GetBaseException().Message}");
			}
		}
	}
}
