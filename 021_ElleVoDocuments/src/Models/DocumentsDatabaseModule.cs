using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using ElleVo.DatabaseConnection;
using ElleVo.DatabaseConnection.Models;

namespace ElleVo.Documents.Models
{
    /// <summary>
    /// This class represents the database module for Documents, which can be used to manage documents in database
    /// </summary>
    [Export(typeof(DocumentsDatabaseModule))]
    class DocumentsDatabaseModule : DatabaseModule
    {
        private DocumentContextFactory factory;

        #region Constructors
        /// <summary>
        /// This is the default constructor
        /// </summary>
        public DocumentsDatabaseModule()
        {
            // The factory is created once per module instance and is kept across load and unload
            // cycles.
            this.factory = new DocumentContextFactory();
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// This holds the property value for the Documents database module's ID
        /// </summary>
        public override Guid Id => new Guid("43758E91-2F19-46A6-ABF3-0536CAF16582");

        /// <summary>
        /// This holds the property value for the Documents database module's name
        /// </summary>
        public override string Name => "Documents";

        /// <summary>
        /// This holds the property value for the Documents database module's description
        /// </summary>
        public override string Description => "Document store database module";

        /// <summary>
        /// This holds the property value for the Documents database module's supported database loading modes. (Do not change this after loading has started!)
        /// </summary>
        public override LoadModes SupportedModes => LoadModes.Runtime | LoadModes.Replay;

        /// <summary>
        /// This holds the reference to the Documents database service (it will be (re)created when the module is loaded so the connection provider is guaranteed to be initialized)
        /// </summary>
        public IDocumentsDatabaseService DocumentsDatabaseService { get; private set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// This method is called when the module is loaded
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // A new service is built on every load, after the base class has set
            // ConnectionProvider, so the service never sees a provider from an earlier load.
            this.DocumentsDatabaseService = new DocumentsDatabaseService();
            // The provider must be set before the service is published to callers; code that reads
            // DocumentsDatabaseService between these two lines would get a service with no
            // connection.
            this.DocumentsDatabaseService.SetConnectionProvider(ConnectionProvider);
            // Nothing here is awaited; this only satisfies the async signature and completes at
            // once.
            await Task.FromResult(true);
        }

        /// <summary>
        /// This method is called when the module is unloaded (NOTE: all connections to the database must be closed when this method is complete! -- otherwise the module will not be in an unloaded state!)
        /// </summary>
        protected override void OnUnload()
        {
            // Dropping the only reference lets the service be collected; a later load builds a
            // fresh one rather than reusing this one, so nothing here may hold on to the old
            // service.
            this.DocumentsDatabaseService = null;
        }
        #endregion Methods
    }
}
