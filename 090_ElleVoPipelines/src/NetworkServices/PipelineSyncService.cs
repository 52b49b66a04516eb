/*
 * Keeps local pipelines in sync with the network as a reliable data link. Load hooks local
 * pipeline events and a remote pub/sub channel, and each trigger calls LoadTimer to schedule a
 * sync job. That job is built in CreateJob and runs DoSync, which passes this object to
 * SharedAssetSync.DoSync. The shared sync then calls back into the item methods below to add,
 * update or remove local pipelines and to confirm versions and removals. Local removals wait in
 * itemsToRemove, guarded by syncLock, until NotifyItemRemoved confirms them. Unload detaches
 * everything that Load attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;
using ElleVo.Pipelines.Models;
using System.Threading;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkServices;
using Extensions = ElleVo.Common.Time.Extensions;

namespace ElleVo.Pipelines.NetworkServices
{
    /// <summary>
    /// The synchronization logic for pipelines.
    /// </summary>
    internal class PipelineSyncService : ReliableDataLink, IAssetSyncService
    {
        #region Constants

        /// <summary>
        /// Identifies the pipeline asset type to the shared sync code; Unload also passes it to
        /// Unsubscribe.
        /// </summary>
        private static readonly Guid PipelineTypeId = new Guid( "{A563783A-91A2-4A53-A93E-6A8D1E5E7ECF}" );
        /// <summary>
        /// Turned into a pub/sub channel name through webServiceController.GetNamespace when
        /// subscribing and unsubscribing.
        /// </summary>
        private const string PipelineTypeNameSpace = "pipeline";

        #endregion

        #region Fields

        private readonly IPipelineService pipelineService;
        private readonly IWebServiceController webServiceController;

        private readonly object syncLock;
        /// <summary>
        /// Ids of pipelines removed locally that are still waiting to be removed on the network.
        /// Every access goes through syncLock, because event handlers and the sync job can reach it
        /// from different threads.
        /// </summary>
        private readonly List<Guid> itemsToRemove;
        #endregion

        #region Constructors

        public PipelineSyncService( IPipelineService pipelineService, IWebServiceController webServiceController) : base( webServiceController.JobRunner )
        {
            this.pipelineService = pipelineService;
            this.webServiceController = webServiceController;

            // A new id for each instance; remote change notices whose sender equals it are ignored
            // in OnRemoteChange.
            LocalServiceId = Guid.NewGuid();
            syncLock = new object();
            itemsToRemove = new List<Guid>();
        }

        #endregion

        #region IAssetSyncService Members

        public override Guid Id => pipelineService.Id;

        public override string Name => pipelineService.Name;

        public override string Description => pipelineService.Description;

        public Guid AssetTypeId => PipelineTypeId;

        public string AssetTypeNamespace => PipelineTypeNameSpace;

        public Guid LocalServiceId { get; }

        /// <summary>
        /// A new PipelineAsset wrapper is made for each pipeline every time this is enumerated.
        /// </summary>
        public IEnumerable<ISharedAsset> LocalItems
        {
            get
            {
                foreach (var pipeline in pipelineService.Pipelines)
                {
                    yield return new PipelineAsset( pipeline );
                }
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while removals are
        /// still being queued or confirmed.
        /// </summary>
        public IEnumerable<Guid> ItemsToRemove { get { lock (syncLock) { return itemsToRemove.ToList(); } } }

        #endregion

        #region Methods

        private void OnPipelineAdded( object sender, Common.Events.EventArgs<Models.Pipeline> e )
        {
            // Newly added pipelines are hooked so that later edits can trigger a sync.
            e.Value.Changed += OnPipelineChanged;

            // A sync starts right away only when the added pipeline is already flagged as updated.
            if ( e.Value.IsUpdated )
            {
                LoadTimer( TimeSpan.Zero );
            }
        }

        private void OnPipelineRemoved( object sender, Common.Events.EventArgs<Models.Pipeline> e )
        {
            lock ( syncLock )
            {
                // The Id is queued before the timer is set, so the next sync sees the removal.
                itemsToRemove.Add( e.Value.Id );
            }

            e.Value.Changed -= OnPipelineChanged;
            // Removals wait 500 ms before syncing, while local updates use no delay.
            LoadTimer( TimeSpan.FromMilliseconds( 500 ) );
        }

        private void OnPipelineChanged( object sender, EventArgs e )
        {
            if ( sender is Models.Pipeline pipeline && pipeline.IsUpdated )
            {
                LoadTimer( TimeSpan.Zero );
            }
        }

        #endregion

        #region Remote Events

        public void OnRemoteChange( string channel, Guid sender )
        {
            // Ignores notices that this instance sent itself. For others, the randomized delay
            // built from 250 ms spreads out syncs from clients that hear the same notice.
            if ( sender != LocalServiceId )
            {
                LoadTimer( Extensions.Random( TimeSpan.FromMilliseconds( 250 ) ) );
            }
        }

        public Response OnTopicCommand(Guid topicId, bool changed)
        {
            // Topic commands are not handled; the response is always null.
            return null;
        }

        #endregion

        #region IServiceLink Members

        public void Load()
        {
            // Existing pipelines are hooked here, and the Added event below covers any created
            // later.
            foreach ( var manager in pipelineService.Pipelines )
            {
                manager.Changed += OnPipelineChanged;
            }

            pipelineService.PipelineAdded += OnPipelineAdded;
            pipelineService.PipelineRemoved += OnPipelineRemoved;

            webServiceController.PubSubClient.Subscribe<Guid>( webServiceController.GetNamespace( AssetTypeNamespace ), OnRemoteChange );

            // Schedules an immediate first sync once all subscriptions are in place.
            LoadTimer( TimeSpan.Zero );
        }


        public void Unload()
        {
            webServiceController.PubSubClient.Unsubscribe( PipelineTypeId );

            pipelineService.PipelineAdded -= OnPipelineAdded;
            pipelineService.PipelineRemoved -= OnPipelineRemoved;

            foreach ( var manager in pipelineService.Pipelines )
            {
                manager.Changed -= OnPipelineChanged;
            }

            webServiceController.PubSubClient.Unsubscribe( webServiceController.GetNamespace( AssetTypeNamespace ) );
        }

        

        /// <summary>
        /// Periodically called to syncronize the server and client.
        /// </summary>
        private void DoSync( CancellationToken cancellationToken )
        {
            lastMessage = "Synchronize pipelines.";
            // These fields are inherited from the base data link and are set as status before each
            // sync run.
            lastUpdateTime = Common.Time.TimeController.SystemNow;

            SharedAssetSync.DoSync( this, webServiceController, cancellationToken);
        }

        protected override Job CreateJob()
        {
            return new JobEx( DoSync, HandleJobCompleted, HandleJobException );
        }

        #endregion

        #region IUniqueNetworkServiceClient Members

        public void NotifyItemRemoved( Guid id )
        {
            lock ( syncLock )
            {
                // Confirms a network removal; an Id that is not in the list is ignored.
                itemsToRemove.Remove( id );
            }
        }

        public void NotifyItemUpdating( Guid id ) { }

        public void NotifyItemUpdated( Guid id, string version )
        {
            // Called after the server accepts an upload. Storing the returned version in
            // RowVersion and raising a change lets listeners see that the pipeline now matches the
            // server.
            var pipeline = pipelineService.Pipelines.FirstOrDefault( i => i.Id == id );

            if ( pipeline != null )
            {
                // Update the version so it is not longer updated.
                pipeline.RowVersion = version;
                pipeline.NotifyChanged();
            }
        }

        /// <summary>
        /// Every incoming new item is accepted.
        /// </summary>
        public bool CanAddItem( Guid id )
        {
            return true;
        }

        public void AddItem( SharedAsset item )
        {
            try
            {
                // Only add the item if it doesn't already exist.
                if ( pipelineService.Pipelines.FirstOrDefault( i => i.Id == item.Id ) is null )
                {
                    var pipeline = Models.Pipeline.Create( item.Element );

                    // Update the version to avoid an update request.
                    pipeline.RowVersion = item.Version;

                    pipelineService.Add( pipeline );
                }
            }
            catch ( Exception exception )
            {
                // Parse or add failures are only traced; the sync run carries on with the other
                // items.
                System.Diagnostics.Trace.WriteLine( $"Failed to add new pipeline from network: {exception.Message}" );
            }
        }

        /// <summary>
        /// Every remote removal is accepted.
        /// </summary>
        public bool CanRemoveItem( Guid id )
        {
            return true;
        }

        public void RemoveItem( Guid id )
        {
            // Ids with no matching local pipeline are ignored.
            var pipeline = pipelineService.Pipelines.FirstOrDefault( i => i.Id == id );

            if ( pipeline is object )
            {
                pipelineService.Remove( pipeline );
            }
        }

        public void UpdateItem( SharedAsset item )
        {
            try
            {
                var pipeline = pipelineService.Pipelines.FirstOrDefault( i => i.Id == item.Id );

                if ( pipeline is object )
                {
                    // The incoming XML is parsed before anything is written, so a parse failure
                    // leaves the existing pipeline untouched, RowVersion included.
                    var newPipeline = Models.Pipeline.Create( item.Element );

                    // Update the version to avoid an update request.
                    pipeline.RowVersion = item.Version;

                    // Set all the content for this pipeline.
                    pipeline.UpdateFrom( newPipeline );
                }
            }
            catch ( Exception exception )
            {
                System.Diagnostics.Trace.WriteLine( $"Failed to update pipeline from network: {exception.Message}" );
            }
        }

        public bool UploadsLicensed => true;

        #endregion
    }
}
