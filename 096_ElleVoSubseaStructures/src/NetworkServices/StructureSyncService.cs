/*
 * Keeps local subsea structures in step with a shared network store, driven by a ReliableDataLink
 * job. Local adds, removals and IsUpdated changes, together with publish notifications from other
 * services on the structure namespace, all schedule a run through LoadTimer. Each run stamps
 * status and passes this service to SharedAssetSync.DoSync. Its callbacks supply local items and
 * pending removals, and apply remote adds, updates and removals to structureService. Those changes
 * set savePending, so the structures are saved once when the pass ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Configuration.License;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures.NetworkServices
{
	internal class StructureSyncService : ReliableDataLink, IAssetSyncService, INotifyOnStartAndEnd, ISupportUnremove
	{
		private static readonly Guid ServiceId = new Guid( "{38F94673-3451-4F0C-A7A8-3004EE87BB50}");
		private const string ServiceName = "Subsea structure synchronization";

		private const string SubseaStructureNamespace = "subseaStructure";
		private static readonly Guid StructureTypeId = new Guid( "{660A5331-9A6B-45F5-9DE3-82916FBC1227}");

		/// <summary>
		/// Ids of structures that were added locally with IsUpdated set. Entries leave through
		/// NotifyItemUnremoved or are all cleared when a pass ends.
		/// </summary>
		private HashSet<Guid> itemsToUnremove = new HashSet<Guid>();

		private readonly IStructuresService structureService;
		private readonly IWebServiceController webServiceController;
		private IAppConfiguration appConfig;
		private readonly object syncLock;
		/// <summary>
		/// Ids removed locally and guarded by syncLock; each stays queued until NotifyItemRemoved
		/// confirms it.
		/// </summary>
		private readonly List<Guid> itemsToRemove;
		/// <summary>
		/// Set whenever a remote change or a version stamp touches local structures; cleared after
		/// the single save in NotifySynchronizationEnding.
		/// </summary>
		private bool savePending;

		public StructureSyncService(IStructuresService structureService, IWebServiceController webServiceController,
			IAppConfiguration appConfig) : base( webServiceController.JobRunner)
		{
			this.structureService = structureService;
			this.webServiceController = webServiceController;
			this.appConfig = appConfig;
			// A new id per instance, so OnRemoteChange can tell this instance's own publications
			// from those of other services.
			LocalServiceId = Guid.NewGuid();
			syncLock = new object();
			itemsToRemove = new List<Guid>();
			savePending = false;
		}

		#region IAssetSync

		public override Guid Id => ServiceId;

		public override string Name => ServiceName;

		public override string Description => ServiceName;

		public Guid AssetTypeId => StructureTypeId;

		public string AssetTypeNamespace => SubseaStructureNamespace;

		public Guid LocalServiceId { get; }

		public IEnumerable<ISharedAsset> LocalItems
		{
			get
			{
				// Snapshots the structures with ToArray, so adds or removals during enumeration do
				// not disturb the loop.
				foreach ( Structure structure in structureService.Structures.ToArray())
				{
					yield return new StructureAsset( structure);
				}
			}
		}

		/// <summary>
		/// Returns a copy taken under syncLock, so callers can enumerate it while removals
		/// continue.
		/// </summary>
		public IEnumerable<Guid> ItemsToRemove { get { lock (syncLock) { return itemsToRemove.ToList(); } } }

		#endregion

		private void OnStructuresChanged( object sender, EventArgs e)
		{
			LoadTimer( TimeSpan.FromMilliseconds( 1000));
		}

		private void OnStructureChanged( object sender, EventArgs e)
		{
			// Only structures reporting IsUpdated schedule a sync; changes on structures with a
			// version are ignored here.
			if ( sender is Structure structure && structure.IsUpdated)
			{
				LoadTimer( TimeSpan.FromMilliseconds( 1000));
			}
		}

		private void OnStructureRemoved( object sender, StructureEventArgs e)
		{
			lock ( syncLock)
			{
				// Detaches first so the removed structure cannot schedule further syncs, then
				// queues its id for removal.
				e.Structure.Changed -= OnStructureChanged;
				itemsToRemove.Add( e.Structure.Id);
			}

			LoadTimer( TimeSpan.FromMilliseconds( 1000));
		}

		private void OnStructureAdded( object sender, StructureEventArgs e)
		{
			bool sync = false;
			e.Structure.Changed += OnStructureChanged;
			// Only structures arriving without a version are recorded for unremove and trigger a
			// sync.
			if (e.Structure.IsUpdated)
			{
				sync = true;
				itemsToUnremove.Add(e.Structure.Id);
			}

			if ( sync)
			{
				LoadTimer( TimeSpan.FromMilliseconds( 500).Random());
			}
		}

		public void OnRemoteChange( string channel, Guid sender)
		{
			if ( sender != LocalServiceId)
			{
				// some other service of the same type has requested a sync
				LoadTimer( TimeSpan.FromMilliseconds( 500).Random());
			}
		}

		public void Load()
		{
			// Structure events are wired only when the feature is enabled and licensed; the
			// pub/sub subscription and the first run happen either way.
			if (appConfig.AppFeatures.HasSubseaStructures && appConfig.LicenseInfo.IsLicensed)
			{
				foreach (Structure structure in structureService.Structures)
				{
					structure.Changed += OnStructureChanged;
				}

				structureService.StructureAdded += OnStructureAdded;
				structureService.StructureRemoved += OnStructureRemoved;
			}

			// start subscription
			webServiceController.PubSubClient.Subscribe<Guid>( webServiceController.GetNamespace( AssetTypeNamespace), OnRemoteChange);

			// A zero delay schedules the first sync right away.
			LoadTimer( TimeSpan.Zero);
		}

		/// <summary>
		/// Detaching handlers that were never attached is a no-op for C# events, so this is
		/// harmless after an unlicensed Load.
		/// </summary>
		public void Unload()
		{
			structureService.StructureAdded -= OnStructureAdded;
			structureService.StructureRemoved -= OnStructureRemoved;
			foreach ( Structure structure in structureService.Structures)
			{
				structure.Changed -= OnStructureChanged;
			}

			// kill subscription
			webServiceController.PubSubClient.Unsubscribe( webServiceController.GetNamespace( AssetTypeNamespace));
		}

		private void DoSync(CancellationToken cancellationToken)
		{
			// Status fields are updated before the shared sync runs, so they describe the pass in
			// progress.
			lastMessage = "Synchronize structures.";
			lastUpdateTime = TimeController.SystemNow;
			SharedAssetSync.DoSync( this, webServiceController, cancellationToken);
		}

		protected override Job CreateJob()
		{
			return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
		}

		#region IAssetSyncServices - "A" services are for individual udpater operations

		// local/derived data updates (for remote data operations)
		public void NotifySynchronizationStarting()
		{
		}

		public void NotifySynchronizationEnding()
		{
			if ( savePending)
			{
				// Batches every change made during the pass into one SaveStructures call.
				structureService.SaveStructures();
				savePending = false;
			}

			itemsToUnremove.Clear();
		}

		// 2. complete removal of the item in local storage
		public void NotifyItemRemoved( Guid id)
		{
			lock ( syncLock)
			{
				// The id is dropped from the queue only once its removal has been confirmed.
				itemsToRemove.Remove( id);
			}
		}

		// local/derived data updates (for local data operations)

		public void NotifyItemUpdating(Guid id)
		{
		}

		public void NotifyItemUpdated( Guid id, string version)
		{
			// An unknown id is ignored, and so is the version that came with it.
			Structure structure = structureService.Structures.FirstOrDefault( i => i.Id == id);
			if (structure != null)
			{
				// Storing the version clears IsUpdated on the structure; the save waits until the
				// pass ends.
				structure.RowVersion = version;
				structure.NotifyConfigChanged( null);
				savePending = true;
			}
		}

		#endregion

		#region IAssetSyncServices

		// callbacks to make sure we own/can save these items in our local context
		public bool CanAddItem( Guid id)
		{
			// Every remote id is accepted; CanRemoveItem below likewise never refuses.
			return true;
		}

		public void AddItem( SharedAsset item)
		{
			try
			{
				// see if we already own this structure
				Structure structure = structureService.Structures.FirstOrDefault( i => i.Id == item.Id);
				// A structure already held locally is left as it is; only unknown ids create a new
				// structure.
				if ( structure == null)
				{
					// The new structure takes the remote version, so it does not count as a local
					// change.
					structure = new Structure( StructureConfig.Create( item.Element))
					            {
						            RowVersion = item.Version
					            };

					structure.Changed += OnStructureChanged;
					structureService.AddStructure( structure);
					savePending = true;
				}
			}
			catch ( Exception e)
			{
				// A malformed element is logged and skipped, so the exception does not leave
				// AddItem.
				Trace.WriteLine( $"Failed to add new structure from network: {e.Message}");
			}
		}

		public bool CanRemoveItem( Guid id)
		{
			return true;
		}

		public void RemoveItem( Guid id)
		{
			Structure structure = structureService.Structures.FirstOrDefault( i => i.Id == id);
			if (structure != null)
			{
				structure.Changed -= OnStructureChanged;
				structureService.RemoveStructure( structure);
				savePending = true;
			}
		}

		public void UpdateItem( SharedAsset item)
		{
			try
			{
				// see if we own this structure
				Structure structure = structureService.Structures.FirstOrDefault( i => i.Id == item.Id);
				// Updates apply only to structures held locally; an unknown id is not added here.
				if ( structure != null)
				{
					// load the new config
					StructureConfig newConfig = StructureConfig.Create( item.Element);

					// update the new values onto the existing structure
					structure.UpdateConfig( newConfig, true);
					// The remote version is assigned after the config is applied, so the structure
					// ends the update holding the network version.
					structure.RowVersion = item.Version;
					savePending = true;
				}
			}
			catch ( Exception e)
			{
				Trace.WriteLine( $"Failed to update structure from network: {e.Message}");
			}
		}

		#endregion

		#region ISupportUnremove

		public void NotifyItemUnremoved(Guid id)
		{
			// Drops the id once it has been restored, so it is not reported again within the pass.
			itemsToUnremove.Remove(id);
		}

		#endregion

		/// <summary>
		/// Requires the same license and feature pair that gates event wiring in Load.
		/// </summary>
		public bool UploadsLicensed => appConfig.LicenseInfo.IsLicensed && appConfig.AppFeatures.HasSubseaStructures;
		public IEnumerable<Guid> ItemsToUnremove { get { lock (syncLock) { return itemsToUnremove.ToList(); } } }
	}
}
