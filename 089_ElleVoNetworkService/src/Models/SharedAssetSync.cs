/*
 * Reconciles a local asset collection with a remote asset collection service in a single pass. It
 * pushes pending local deletions first, then fetches the remote summary, restores items queued for
 * unremoval, and walks the local items to add, remove, undelete, update or exchange blobs. Last,
 * it pulls down remote items that have no local counterpart. The ignoreList marks items undeleted
 * earlier in the run so the local pass updates them instead of adding them. Start and end
 * notifications bracket the run, the end one even when an exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.NetworkServices.DataService;

namespace ElleVo.NetworkService.Models
{
	/// <summary>
	/// Synchronize an asset collection between a service and the local.
	/// </summary>
	public static class SharedAssetSync
	{
		public static void DoSync(IAssetSyncService localService, IWebServiceController webServiceController)
		{
			// Runs the full sync with a token that is never cancelled.
			DoSync(localService, webServiceController, CancellationToken.None);
		}

		public static void DoSync(IAssetSyncService localService,
			IWebServiceController webServiceController,
			CancellationToken cancellationToken)
		{
			// The remote service is scoped to the local service's asset type namespace, so only
			// that collection is compared.
			var assetService = webServiceController.CreateAssetCollectionService(localService.AssetTypeNamespace);
			var ignoreList = new HashSet<Guid>();
			var anyChanges = false;
			try
			{
				var notify = localService as INotifyOnStartAndEnd;
				notify?.NotifySynchronizationStarting();

				// Deletions are sent before the summary is fetched, so deleted items are absent
				// from it and the final pass cannot pull them back down.
				foreach (var item in localService.ItemsToRemove.ToList())
				{
					assetService.DeleteItem(item);
					localService.NotifyItemRemoved(item);
					anyChanges = true;
				}

				var remoteServiceItems = assetService.GetAssetSummary();

				if(localService is ISupportUnremove unremove)
				{
					foreach(var item in unremove.ItemsToUnremove.ToList())
					{
						var remoteItem = remoteServiceItems.FirstOrDefault(i => i.Id == item);

						// Undeletion is tried only when the summary lacks the item, yet
						// NotifyItemUnremoved is called whether or not anything was restored.
						if(remoteItem == null && assetService.UnDeleteItem(item, out var version))
						{
							Trace.WriteLine($"UnRemoving asset from network service: {localService.AssetTypeNamespace} {item}");
							localService.NotifyItemUpdated(item, version);
							anyChanges = true;
							// Recorded so the local-items loop below pushes an update for this
							// item rather than calling AddItem on it.
							ignoreList.Add(item);
						}

						unremove.NotifyItemUnremoved(item);
					}
				}

				foreach (var item in localService.LocalItems.ToList())
				{
					// Cancellation is only checked inside the two item loops; the deletion and
					// unremove phases run to completion.
					cancellationToken.ThrowIfCancellationRequested();

					var remoteItem = remoteServiceItems.FirstOrDefault(i => i.Id == item.Id);
					if (remoteItem == null)
					{
						// Check for things we can't sync!
						if (!localService.CanAddItem(item.Id))
						{
							{
								if (localService.CanRemoveItem(item.Id))
								{
									Trace.WriteLine($"Removing asset from local service: {localService.AssetTypeNamespace} {item.Name}");
									localService.RemoveItem(item.Id);
								}
							}
						}
						else if (assetService.IsDeleted(item.Id))
						{
							if (localService.CanRemoveItem(item.Id))
							{
								Trace.WriteLine($"Removing deleted asset from local service: {localService.AssetTypeNamespace} {item.Name}");
								localService.RemoveItem(item.Id);
							}
							else
							{
								Trace.WriteLine($"Unremoving asset from network service: {localService.AssetTypeNamespace} {item.Name}");
								if (assetService.UnDeleteItem(item.Id, out var version))
								{
									localService.NotifyItemUpdated(item.Id, version);
									anyChanges = true;
								}
							}
						}
						else
						{
							// The summary predates the undelete, so the item looks missing even
							// though it now exists remotely.
							if(ignoreList.Contains(item.Id))
							{
								Trace.WriteLine($"Already UnRemoved, Updating: {localService.AssetTypeNamespace} {item.Id}");
								UpdateRemoteItem(localService, item, assetService);
								continue;
							}

							localService.NotifyItemUpdating(item.Id);

							Trace.WriteLine($"Adding asset to network service: {localService.AssetTypeNamespace} {item.Name}");

							var version = assetService.AddItem(item.Id, item.Element.ToString(SaveOptions.DisableFormatting),
								(item as IHaveBlobs)?.Blobs);
							localService.NotifyItemUpdated(item.Id, version);
							anyChanges = true;
						}

						// Items absent from the summary skip the version and blob checks below.
						continue;
					}

					// This service does not keep versions, so always sync from local to remote.
					if (string.IsNullOrEmpty(item.Version))
					{
						UpdateRemoteItem(localService, item, assetService);
						anyChanges = true;
						continue;
					}

					// Differing versions make the remote copy overwrite the local one; anyChanges
					// stays false because nothing changed remotely.
					if (item.Version != remoteItem.Version)
					{
						Trace.WriteLine("Updating asset from network service: " + localService.AssetTypeNamespace + " " + item.Name);

						assetService.GetItem(item.Id, out var xmlData, out var version);

						var dto = new AssetDTO
						{
							Id = item.Id,
							XmlData = xmlData,
							Version = version
						};

						localService.UpdateItem(SharedAsset.FromDTO(dto, assetService.ReadBlobs(item.Id)));
						continue;
					}

					// Check if local and remote blobs are different.
					if (item is IHaveBlobs haveBlobs && localService is IUpdateBlobs updateBlobs)
					{
						var filesToDownload = false;
						var filesToUpload = false;

						var remote = assetService.ReadBlobs(item.Id);
						var newBlobs = new List<IDbBlob>();

						// Pairs remote (Item1) and local (Item2) blobs by file name; a null Item1
						// means the file exists only locally and must be uploaded.
						foreach(var pair in remote.FullOuterJoin(haveBlobs.Blobs,
									(i, o) => i.FileName == o.FileName).ToList())
						{
							if(pair.Item1 == null)
							{
								filesToUpload = true;
							}
							else if(pair.Item2 == null)
							{
								filesToDownload = true;
								newBlobs.Add(pair.Item1);
							}
							else
							{
								// Compare Digest
								if (pair.Item1.Digest != pair.Item2.Digest)
								{
									// Differing digests are settled by timestamps with a one
									// second tolerance, e.g. remote 10:00:05 minus local 10:00:03
									// gives 2s, so the remote blob is downloaded; within ±1s
									// nothing happens.
									var dateDif = pair.Item1.LastModifiedUtc - pair.Item2.LastModifiedUtc;

									if (dateDif > TimeSpan.FromSeconds(1d))
									{
										filesToDownload = true;
										newBlobs.Add(pair.Item1);
									}
									else if (dateDif < TimeSpan.FromSeconds(-1d))
									{
										filesToUpload = true;
									}
								}
							}
						}

						if (filesToDownload)
						{
							Trace.WriteLine("Downloading new files for " + item.Name);
							updateBlobs.DownloadFiles(newBlobs);

							// The download has already happened when this throws, so a mixed
							// upload and download leaves local files partly updated.
							if (filesToUpload)
								throw new InvalidOperationException("File sync requires both upload and download.");

							// The local item is marked as matching the remote version it was
							// compared against.
							localService.NotifyItemUpdated(item.Id, remoteItem.Version);
						}
						else if (filesToUpload)
						{
							Trace.WriteLine("Updating " + item.Name + " to include modified files");
							UpdateRemoteItem(localService, item, assetService);
							anyChanges = true;
						}
					}
				}

				foreach (var item in remoteServiceItems)
				{
					cancellationToken.ThrowIfCancellationRequested();

					// Re-enumerates LocalItems for each remote item, which also sees items added
					// earlier in this loop.
					if (localService.LocalItems.FirstOrDefault(i => i.Id == item.Id) == null)
					{
						Trace.WriteLine($"Adding asset from network service: {localService.AssetTypeNamespace} {item.Id}");

						assetService.GetItem(item.Id, out var xmlData, out var version);

						var dto = new AssetDTO
						{
							Id = item.Id,
							XmlData = xmlData,
							Version = version
						};

						localService.AddItem(SharedAsset.FromDTO(dto, assetService.ReadBlobs(item.Id)));
					}
				}

				if (anyChanges)
				{
					// Other clients are notified only when this run changed the remote collection,
					// tagged with this service's id.
					webServiceController.PubSubClient.Publish(assetService.GetNotificationChannel(), localService.LocalServiceId);
				}

			}
			finally
			{
				var notify = localService as INotifyOnStartAndEnd;
				notify?.NotifySynchronizationEnding();
			}
		}

		/// <summary>
		/// Pushes the item's unformatted XML and any blobs as an update, then records the version
		/// the service returns as the local item's version.
		/// </summary>
		private static void UpdateRemoteItem(IAssetSyncService localService, ISharedAsset item, IAssetCollectionService assetService)
		{
			Trace.WriteLine("Updating asset on network service: " + item.Name);
			var latestVersion = assetService.UpdateItem(item.Id, item.Element.ToString(SaveOptions.DisableFormatting),
				(item as IHaveBlobs)?.Blobs);
			localService.NotifyItemUpdated(item.Id, latestVersion);
		}
	}
}
