using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;

using ElleVo.NavViewCore.Observations;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;

namespace ElleVo.DataArchive.Models
{
	/// <summary>
	/// Service for managing recording database and data sources.
	/// </summary>
	public class OnDemandDatabaseService : DatabaseServiceBase, IOnDemandDatabaseService
	{
		/// <summary>
		/// Null until SetConnectionProviderAsync completes. Members that use it without a null
		/// check throw before then.
		/// </summary>
		private OnDemandDatabaseManager onDemandDatabaseManager;
		private readonly List<IOnDemandDataService> onDemandDataServices;

		public OnDemandDatabaseService(string serviceName) : base(serviceName)
		{
			onDemandDataServices = new List<IOnDemandDataService>();
		}

		public event EventHandler<Common.Events.EventArgs<IOnDemandDataService>> OnDemandServiceStarted;
		public event EventHandler<System.EventArgs> OnDemandServiceStopped;

		public OnDemandDatabaseManager DatabaseManager => onDemandDatabaseManager;

		public IEnumerable<OnDemandDatabase> OnDemandDatabases => onDemandDatabaseManager.GetDatabases();

		/// <summary>
		/// Active while at least one recording data service is running.
		/// </summary>
		public override bool IsActive => onDemandDataServices.Any();

		public Task<List<OnDemandDatabase>> GetOnDemandDatabasesAsync()
		{
			return onDemandDatabaseManager.GetDatabasesAsync();
		}

		/// <summary>
		/// Method for starting service recording data.
		/// </summary>
		public async Task<IOnDemandDataService> StartOnDemandServiceAsync(IEnumerable<DataSource> dataSources, TimeSpan minSampleInterval, int databaseId, bool throwOnError=false)
		{
			var stopWatch = Stopwatch.StartNew();

			var dsIds = new List<Guid>(dataSources.Select(i => i.Id));
			// Always uses MinInterval, whatever strategy the config holds. The shared config is
			// updated before the start attempt, so it changes even when starting fails.
			var archiveConfig = new DataArchiveConfig(Config)
			{
				DownSampleType = DecimationStrategyType.MinInterval,
				MinSampleInterval = minSampleInterval,
				DataSourceIds = dsIds
			};
			UpdateConfig(archiveConfig);

			stopWatch.Stop();
			stopWatch.Restart();

			var onDemandDataService = new OnDemandDataService(onDemandDatabaseManager, ServerManager, archiveConfig, dataSources);

			stopWatch.Stop();
			stopWatch.Restart();

			try
			{
				Trace.WriteLine("Start OnDemandDataService");
				// Events are hooked and the service is listed only after StartAsync succeeds. On
				// failure the service is disposed and null is returned unless throwOnError is set.
				await onDemandDataService.StartAsync(databaseId);

				stopWatch.Stop();

				onDemandDataService.WriteError += OnDataServiceWriteError;
				onDemandDataService.ErrorCleared += OnDataServiceErrorCleared;
				onDemandDataService.DataWrittenToDatabase += OnDataWrittenToDatabase;

				onDemandDataServices.Add(onDemandDataService);
				NotifyOnDemandServiceStarted(onDemandDataService);

				return onDemandDataService;
			}
			catch (Exception exception)
			{
				Trace.WriteLine(exception.Message);
				onDemandDataService.Dispose();
				if (throwOnError)
				{
					// A bare throw keeps the original stack trace.
					throw;
				}
			}
			return null;
		}

		/// <summary>
		/// Method for creating a new on-demand database
		/// </summary>
		/// <param name="name">Name of database</param>
		/// <param name="description">Description of database</param>
		/// <param name="databaseName">SQL database name</param>
		public OnDemandDatabase CreateOnDemandDatabase(string name, string description, string databaseName)
		{
			// Returns null both when there is no provider and when creation fails, so callers
			// cannot tell the two apart.
			if (ConnectionProvider == null)
				return null;

			try
			{
				return onDemandDatabaseManager.CreateOnDemandDatabase(name, description, databaseName);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				return null;
			}
		}

		public Task<OnDemandDatabase> CreateOnDemandDatabaseAsync(string name, string description, string databaseName)
		{
			// Returns a null Task, not a completed one, so callers must check before awaiting. The
			// catch sees only synchronous exceptions. Faults inside the returned task surface on
			// await.
			if (ConnectionProvider == null)
				return null;

			try
			{
				return onDemandDatabaseManager.CreateOnDemandDatabaseAsync(name, description, databaseName);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				return null;
			}
		}

		/// <summary>
		/// Method for creating a data service for a On-demand recording database.   
		/// </summary>
		/// <param name="databaseId">Database Id</param>
		public DataService GetOnDemandDataService(int databaseId)
		{
			// Unlike the creation methods, this checks the manager rather than the provider.
			if (onDemandDatabaseManager == null)
			{
				return null;
			}

			var databaseName = onDemandDatabaseManager.FindDatabaseName(databaseId);
			if (databaseName == null)
			{
				return null;
			}

			return new DataService(ConnectionProvider, databaseName);
		}

		/// <summary>
		/// Method for getting an On-demand recording database.
		/// </summary>
		/// <param name="databaseId">Database Id.</param>
		public OnDemandDatabase GetOnDemandDatabase(int databaseId)
		{
			return onDemandDatabaseManager?.GetDatabase(databaseId);
		}

		public async Task<OnDemandDatabase> GetOnDemandDatabaseAsync(int databaseId)
		{
			if (onDemandDatabaseManager == null)
			{
				return null;
			}

			return await onDemandDatabaseManager.GetDatabaseAsync(databaseId);
		}

		/// <summary>
		/// Method for getting an On-demand recording database.
		/// </summary>
		/// <param name="databaseName">Database Name.</param>
		public OnDemandDatabase GetOnDemandDatabase(string databaseName)
		{
			return onDemandDatabaseManager?.GetDatabase(databaseName);
		}

		public override async Task SetConnectionProviderAsync(IConnectionProvider connectionProvider)
		{
			// Running services hold the current manager and provider, so these cannot be swapped
			// while recording.
			if (IsActive)
				throw new InvalidOperationException("Unable to change SQL server properties when recording is active.");

			// The new manager is fully initialized before either field is replaced. If
			// InitializeAsync throws, the previous manager and provider stay in place.
			var onDemandDbMgr = new OnDemandDatabaseManager(Common.Config.ProjectName, connectionProvider, ServerManager);
			await onDemandDbMgr.InitializeAsync();
			onDemandDatabaseManager = onDemandDbMgr;
			ConnectionProvider = connectionProvider;
		}

		/// <summary>
		/// Method for stopping all recording services.
		/// </summary>
		/// <param name="shouldSave">Save recording database configuration if true.</param>
		public override async Task StopServiceAsync(bool shouldSave)
		{
			Exception firstError = null;
			foreach (var onDemandDataService in onDemandDataServices)
			{
				if (onDemandDataService != null)
				{
					// The finally unhooks and disposes each service even if its StopAsync throws.
					try
					{
						await onDemandDataService.StopAsync();
					}
					catch (Exception exception)
					{
						Trace.WriteLine(exception.Message);
						if (firstError == null)
							firstError = exception;
					}
					finally
					{
						onDemandDataService.WriteError -= OnDataServiceWriteError;
						onDemandDataService.ErrorCleared -= OnDataServiceErrorCleared;
						onDemandDataService.DataWrittenToDatabase -= OnDataWrittenToDatabase;
						onDemandDataService.Dispose();
					}
				}
			}
			onDemandDataServices.Clear();
			// Raised once for the whole batch, even when no service was running.
			NotifyOnDemandServiceStopped();

			if (firstError != null)
			{
				ExceptionDispatchInfo.Capture(firstError).Throw();
			}

			if (shouldSave)
			{
				SaveConfig();
			}
		}

		/// <summary>
		/// Method for stopping recording service.
		/// </summary>
		/// <param name="shouldSave">Save recording database configuration if true.</param>
		/// <param name="service">The recording service to stop.</param>
		public override async Task<DateTime?> StopServiceAsync(bool shouldSave, IOnDemandDataService service)
		{
			DateTime? result = null;
			// A null service returns null without raising the stopped event or saving.
			if (service != null)
			{
				try
				{
					result = await service.StopAsync();
				}
				finally
				{
					// The service is removed, unhooked and disposed, and the stopped event is
					// raised, even if StopAsync throws. Only the save is skipped in that case.
					onDemandDataServices.Remove(service);
					service.WriteError -= OnDataServiceWriteError;
					service.ErrorCleared -= OnDataServiceErrorCleared;
					service.DataWrittenToDatabase -= OnDataWrittenToDatabase;
					service.Dispose();
					service = null;

					NotifyOnDemandServiceStopped();
				}

				if (shouldSave)
				{
					SaveConfig();
				}
			}
			return result;
		}



		/// <summary>
		/// Method for retrieving data services for a time interval.
		/// </summary>
		/// <param name="startUtcTime">Start time of interval.</param>
		/// <param name="endUtcTime">End time of interval.</param>
		public override IEnumerable<IQueryableDataService> CreateDataServices(DateTime startUtcTime, DateTime endUtcTime)
		{
			var names = onDemandDatabaseManager.FindDatabaseNames(startUtcTime, endUtcTime);
			// ToList runs the name lookup and builds the services now, not when the result is
			// enumerated.
			return names.Select(item => new DataService(ConnectionProvider, item)).ToList();
		}

		/// <summary>
		/// Method for creating a data service of a database.
		/// </summary>
		/// <param name="databaseId">Database Id.</param>
		/// <returns>The data service, or null if no database is found.</returns>
		public override IQueryableDataService CreateDataService(int databaseId)
		{
			var databaseName = onDemandDatabaseManager.FindDatabaseName(databaseId);
			return databaseName == null?null:new DataService(ConnectionProvider, databaseName);
		}


		/// <summary>
		///  Method for creating a xml element of the object to write to configuration file.
		/// </summary>
		/// <param name="name">Name of the xml element.</param>
		/// <returns>Xml element.</returns>
		protected override System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
		{
			// Only IsActive is written, and FromXElement reads nothing back.
			return new System.Xml.Linq.XElement(name, new System.Xml.Linq.XElement("IsActive", IsActive));
		}

		/// <summary>
		/// Method for reading configuration from file.
		/// </summary>
		/// <param name="element">XElement to read from.</param>
		protected override void FromXElement(System.Xml.Linq.XElement element)
		{
		}

		private void NotifyOnDemandServiceStarted(IOnDemandDataService onDemandDataService)
		{
			OnDemandServiceStarted?.Invoke(this, new Common.Events.EventArgs<IOnDemandDataService>(onDemandDataService));
		}

		private void NotifyOnDemandServiceStopped()
		{
			OnDemandServiceStopped?.Invoke(this, System.EventArgs.Empty);
		}
	}
}
