namespace ElleVo.DataArchive.Models
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Caliburn.Micro;
    using Common;
    using Common.Events;
    using Common.Extensions;
    using Common.Helpers;
    using Common.Sql;
    using DataArchive.DataAccess;
    using DataArchive.Interfaces;
    using DataArchive.ViewModels;
    using DatabaseConnection.Models;

    /// <summary>
    /// Base class from which all database services should derive.
    /// </summary>
    public abstract class DatabaseServiceBase : IDatabaseService, IQueryableDatabaseService
    {
        /// <summary>
        /// The database server manager to interface with SQL Server.
        /// </summary>
        protected readonly IDatabaseServerManager ServerManager;

        /// <summary>
        /// Service name that uniquely identifies the service.
        /// </summary>
        private readonly string serviceName;

        /// <summary>
        /// Error dialog show when things go wrong with the database engine.
        /// </summary>
        private DatabaseWriteErrorViewModel errorViewModel;

        /// <summary>
        /// Lock object to ensure that the <see cref="cancelingRecording"/> field and the error prompt are accessed thread safe.
        /// </summary>
        private readonly object syncLock = new object();

        /// <summary>
        /// True while the recording is being canceled.
        /// </summary>
        private bool cancelingRecording;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseServiceBase"/> class.
        /// </summary>
        /// <param name="serviceName">Name of the service that uniquely identifies the database service.</param>
        protected DatabaseServiceBase(string serviceName)
        {
            this.serviceName = serviceName;
            // The server manager and default config are created before LoadConfig, because loading
            // calls the derived FromXElement.
            this.ServerManager = new SqlServerManager();
            this.Config = new DataArchiveConfig();

            // LoadConfig calls the abstract FromXElement from the base constructor, so derived
            // fields are not yet initialised when it runs.
            this.LoadConfig();
        }

        /// <summary>
        /// Gets the service name that uniquely identifies the service.
        /// </summary>
        public string ServiceName => this.serviceName;

        /// <summary>
        /// Gets the the current connection provider being used by this data archive service.
        /// </summary>
        public IConnectionProvider ConnectionProvider { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this database service is actively writing data.
        /// </summary>
        public abstract bool IsActive { get; }

        /// <summary>
        /// Gets the configuration for this database service.
        /// </summary>
        public DataArchiveConfig Config { get; protected set; }

        /// <summary>
        /// Sets the connection provider that will be used to establish the database connection.
        /// </summary>
        /// <param name="connectionProvider">The connection information that will be used to connect and disconnect with the database.</param>
        /// <returns>Task that can be awaited.</returns>
        public abstract Task SetConnectionProviderAsync(IConnectionProvider connectionProvider);

        /// <summary>
        /// Stop the service from recording data
        /// </summary>
        /// <param name="shouldSave">True indicates the service should save any changes as it stops.  False indicates this service
        /// should abort the recording process and remove any data that was written since the last save.</param>
        /// <returns>Task that can be awaited.</returns>
        public abstract Task StopServiceAsync(bool shouldSave);

        /// <summary>
        /// Stop the service from recording data
        /// </summary>
        /// <param name="shouldSave">True indicates the service should save any changes as it stops.  False indicates this service
        /// should abort the recording process and remove any data that was written since the last save.</param>
        /// <param name="service">The data service to use to query the value for the recording end time.</param>
        /// <returns>Task that can be awaited.</returns>
        public abstract Task<DateTime?> StopServiceAsync(bool shouldSave, IOnDemandDataService service);

        /// <summary>
        /// Create a list of data services based on the time range specified.
        /// </summary>
        /// <param name="startUtcTime">Start of time range</param>
        /// <param name="endUtcTime">End of time range.</param>
        /// <returns>List of data services.</returns>
        public abstract IEnumerable<IQueryableDataService> CreateDataServices(DateTime startUtcTime, DateTime endUtcTime);

        /// <summary>
        /// Create a data service from the page service id.
        /// </summary>
        /// <param name="databaseId">Primary key for the remote page service.</param>
        /// <returns>A queryable data service to do data operations with.</returns>
        public abstract IQueryableDataService CreateDataService(int databaseId);

        /// <summary>
        /// Gets the configuration file path.
        /// </summary>
        private string ConfigFilePath => Path.Combine(ElleVo.Common.Config.LocalConfigProjectFolder, this.serviceName + "-DatabaseService.xml");

        /// <summary>
        /// Save configuration information.
        /// </summary>
        /// <param name="filePath">Path to the file to save to.  Null means use the default.</param>
        protected void SaveConfig(string filePath = null)
        {
            // A null path falls back to the per-service file under the project's local config
            // folder, named "<serviceName>-DatabaseService.xml".
            filePath = filePath ?? this.ConfigFilePath;

            XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Database Service"), this.ToXElement("DatabaseService"));
        }

        /// <summary>
        /// Converts the derived classes xml element into member data.
        /// </summary>
        /// <param name="element">The XElement to read derived class preferences from.</param>
        protected abstract void FromXElement(XElement element);

        /// <summary>
        /// Converts the derived classes member data the an xml document.
        /// </summary>
        /// <param name="name">The name of the xml root element to create.</param>
        /// <returns>The derived classes member data encoded into an XElement.</returns>
        protected abstract XElement ToXElement(XName name);

        /// <summary>
        /// Load the configuration from an XML file.
        /// </summary>
        /// <param name="filePath">Path to the file to load from.  Null means use the default.</param>
        protected void LoadConfig(string filePath = null)
        {
            filePath = filePath ?? this.ConfigFilePath;

            XDocumentHelper.LoadDocument(filePath, "DatabaseService", this.FromXElement);
        }

        /// <summary>
        /// Updates the configuration for this data archive service.
        /// </summary>
        /// <param name="config">Configuration to update.</param>
        public void UpdateConfig(DataArchiveConfig config)
        {
            this.Config = config;
        }

        /// <summary>
        /// Receive notification of data archive exceptions and show error dialog to the user.
        /// </summary>
        /// <param name="sender">Object that sent the notification.</param>
        /// <param name="e">Data exception.</param>
        protected void OnDataServiceWriteError(object sender, EventArgs<AggregateException> e)
        {
            // Write errors arrive on background threads, so showing the prompt is marshalled to
            // the UI dispatcher without blocking the writer.
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                this.ShowDatabaseErrorPrompt(e.Value);
            });
        }

        /// <summary>
        /// Receive notification that the data archive layer no longer has a database problem so close the error prompt.
        /// </summary>
        /// <param name="sender">Object that sent the notification.</param>
        /// <param name="e">Event args.</param>
        protected void OnDataServiceErrorCleared(object sender, EventArgs e)
        {
            // Closing is also marshalled to the UI thread, so it is ordered with any show request
            // queued earlier.
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(this.CloseDatabaseErrorPrompt);
        }
        /// <summary>
        /// Show the database error prompt if the database service encountered any exceptions while trying to write data.
        /// </summary>
        /// <param name="ex">The exception that was not handled by the data archive layer.</param>
        private void ShowDatabaseErrorPrompt(AggregateException ex)
        {
            // Only one prompt may exist at a time. Errors arriving while it is open, or while a
            // cancel is in progress, are dropped.
            lock (this.syncLock)
            {
                // If the prompt is already being shown or we are canceling the recording already, then return.
                if (this.errorViewModel != null || this.cancelingRecording)
                {
                    return;
                }

                // Okay we are not already asking the user what to do, so show the prompt.
                this.errorViewModel = new DatabaseWriteErrorViewModel();
            }

            // The view model is assigned inside the lock, but it is set up and shown outside it.
            this.errorViewModel.ErrorDetails = ex.ToAggregateExceptionString();
            System.Diagnostics.Trace.WriteLine(ex.ToAggregateExceptionString() + ex.Message + ex.StackTrace);

            this.errorViewModel.UserResponse += this.OnErrorViewModelUserResponse;
            IoC.Get<IWindowManager>().ShowWindow(this.errorViewModel);
        }

        /// <summary>
        /// Close the database error prompt.
        /// </summary>
        /// <remarks>
        /// This may be called if the archive database layer can resolve the error condition that caused the prompt to be shown originally.
        /// </remarks>
        private void CloseDatabaseErrorPrompt()
        {
            lock (this.syncLock)
            {
                if (this.errorViewModel == null)
                {
                    return;
                }

                this.errorViewModel.TryClose();
                // Unsubscribing ensures a prompt closed this way cannot trigger a cancel.
                this.errorViewModel.UserResponse -= this.OnErrorViewModelUserResponse;
                this.errorViewModel = null;
            }
        }

        /// <summary>
        /// Receive error notification response from user.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="cancelRecording">True if the user wants the recording to be canceled.</param>
        private async void OnErrorViewModelUserResponse(object sender, bool cancelRecording)
        {
            // The prompt is cleared before acting on the answer, so a new error can show a fresh
            // prompt once this one is dismissed.
            lock (this.syncLock)
            {
                this.errorViewModel.UserResponse -= this.OnErrorViewModelUserResponse;
                this.errorViewModel.TryClose();
                this.errorViewModel = null;

                // If the user wants to cancel the recording then do so.
                if (!cancelRecording || this.cancelingRecording)
                {
                    return;
                }

                // The flag is set under the lock so that concurrent responses or errors cannot
                // start a second stop.
                this.cancelingRecording = true;
            }

            // Stop the service, saving what has been recorded so far.
            await this.StopServiceAsync(true);
            lock (this.syncLock)
            {
                // The flag is cleared only after the stop completes, which suppresses error
                // prompts raised during shutdown.
                this.cancelingRecording = false;
            }
        }

        #region DataWrittenToDatabase Event
        /// <summary>
        /// Send notification that data has been written to the database.
        /// </summary>
        /// <param name="sender">Object that initiated the notification event.</param>
        /// <param name="e">Event arguments.</param>
        protected void OnDataWrittenToDatabase(object sender, EventArgs e)
        {
            // The sender passed on is this service, not the original sender.
            this.DataWrittenToDatabase?.Invoke(this, e);
        }

        /// <summary>
        /// Send notification that data has been written to the database.
        /// </summary>
        public event EventHandler DataWrittenToDatabase;
        #endregion
    }
}
