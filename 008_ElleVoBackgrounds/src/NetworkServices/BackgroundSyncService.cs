#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ElleVo.Backgrounds.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Threading;
using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using TimeExtensions = ElleVo.Common.Time.Extensions;

namespace ElleVo.Backgrounds.NetworkServices;

/// <summary>
/// A network service data link for map backgrounds
/// </summary>
internal class BackgroundSyncService : ReliableDataLink, IAssetSyncService, IUpdateBlobs
{ 
    private static readonly Guid BackgroundTypeId = new("77A1387C-0344-438A-A9B3-49EC2E841F50");
    private const string BackgroundTypeNameSpace = "background";
    private static readonly Guid ServiceId = new ("{A42FCAF3-A0A5-4BF1-B1FB-895026575A56}");
    private readonly IMapBackgroundService backgroundService;
    private readonly IWebServiceController webServiceController;
    /// <summary>
    /// Guards itemsToRemove. ItemsToRemove hands out a copy taken under this lock.
    /// </summary>
    private readonly object syncLock;
    private readonly List<Guid> itemsToRemove;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="backgroundService"></param>
    /// <param name="webServiceController"></param>
    public BackgroundSyncService(IMapBackgroundService backgroundService, IWebServiceController webServiceController)
        : base(webServiceController.JobRunner)
    {
        this.backgroundService = backgroundService;
        this.webServiceController = webServiceController;
        // New for each instance. OnRemoteChange ignores notifications whose sender equals this id.
        LocalServiceId = Guid.NewGuid();
        this.syncLock = new object();
        this.itemsToRemove = new List<Guid>();
    }

    /// <summary>
    /// The unique service id
    /// </summary>
    public override Guid Id => ServiceId;

    /// <summary>
    /// The service name
    /// </summary>
    public override string Name => "Map backgrounds";

    /// <summary>
    /// The service description
    /// </summary>
    public override string Description => "Map backgrounds network service client";
    
    /// <summary>
    /// The asset type id
    /// </summary>
    public Guid AssetTypeId => BackgroundTypeId;

    /// <summary>
    /// The asset namespace
    /// </summary>
    public string AssetTypeNamespace => BackgroundTypeNameSpace;
    
    /// <summary>
    /// Represents the unique id of this service instance
    /// </summary>
    public Guid LocalServiceId { get; }

    /// <summary>
    /// The local items
    /// </summary>
    public IEnumerable<ISharedAsset> LocalItems
    {
        // A new BackgroundAsset wrapper is created on each enumeration.
        get
        {
            foreach (var background in backgroundService.Backgrounds)
            {
                yield return new BackgroundAsset(background);
            }
        }
    }

    /// <summary>
    /// A list of items to remove
    /// </summary>
    public IEnumerable<Guid> ItemsToRemove { get { lock (this.syncLock) { return this.itemsToRemove.ToList(); } } }

    /// <summary>
    ///  Handle the item added event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnBackgroundAdded(object sender, EventArgs<Background> e)
    {
        // Add event handler to monitor changes
        var background = e.Value;
        // Subscribed so that later config changes can schedule a sync.
        background.ConfigChanged += OnBackgroundChanged;

        // Notify the backend that has changed is pending
        if (background.IsUpdated)
        {
            // Only a background without a RowVersion, not yet confirmed by the backend, schedules
            // a sync.
            LoadTimer(TimeExtensions.Random(TimeSpan.FromMilliseconds(500)));
        }
    }

    /// <summary>
    /// Handle the item removed event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnBackgroundRemoved(object sender, EventArgs<Background> e)
    {
        // Add to list of items to remove
        lock(syncLock)
        {
            // Stays queued until NotifyItemRemoved reports the removal as done.
            this.itemsToRemove.Add(e.Value.Id);
        }
        
        // Remove event handler
        e.Value.ConfigChanged -= OnBackgroundChanged;
        
        // Notify the backend that has changed is pending
        LoadTimer(TimeExtensions.Random(TimeSpan.FromMilliseconds(500)));
    }

    /// <summary>
    /// Handle the item changed event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnBackgroundChanged(object? sender, EventArgs e)
    {
        // Notify the backend that has changed is pending
        if (sender is Background { IsUpdated: true })
        {
            // Changes made after a RowVersion is set, as in NotifyItemUpdated, do not schedule
            // another sync, so a confirmed update does not loop.
            LoadTimer(TimeExtensions.Random(TimeSpan.FromMilliseconds(500)));
        }
    }

    /// <summary>
    /// Handle subscription notification from the backend that changes have occured 
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="sender"></param> 
    public void OnRemoteChange(string channel, Guid sender)
    {

        // Check if we are the sender
        if (sender != LocalServiceId)
        {
            // Notifications sent by this instance are ignored.
            LoadTimer(TimeExtensions.Random(TimeSpan.FromMilliseconds(500)));
        }
    }
    
    /// <summary>
    /// Load the service
    /// </summary>
    public void Load()
    {
        // Add event handlers to the managed backgrounds
        foreach (var background in backgroundService.Backgrounds)
        {
            // Existing backgrounds are hooked here. Backgrounds added later are hooked in
            // OnBackgroundAdded.
            background.ConfigChanged += OnBackgroundChanged;
        }
        
        // Add events handlers to monitor changes (not item changed as the background is responsible for doing that)
        backgroundService.ItemAdded += OnBackgroundAdded;
        backgroundService.ItemRemoved += OnBackgroundRemoved;
        
        // Subscribe to pub sub notification
        webServiceController.PubSubClient.Subscribe<Guid>(
            webServiceController.GetNamespace(AssetTypeNamespace),
            OnRemoteChange);
        
        // Start with load ASAP 
        LoadTimer(TimeSpan.Zero);
    }

    /// <summary>
    /// Unload the service
    /// </summary>
    public void Unload()
    {
        // Remove event handlers
        backgroundService.ItemAdded -= OnBackgroundAdded;
        backgroundService.ItemRemoved -= OnBackgroundRemoved;
        foreach (var background in this.backgroundService.Backgrounds)
        {
            background.ConfigChanged -= OnBackgroundChanged;
        }

        // Backgrounds removed while the service was loaded have already been unhooked in
        // OnBackgroundRemoved.
        this.webServiceController.PubSubClient.Unsubscribe(webServiceController.GetNamespace(AssetTypeNamespace));
    }
    
    /// <summary>
    /// Synchronize with backend
    /// </summary>
    private void DoSync(CancellationToken cancellationToken)
    {
        lastMessage = "Synchronize backgrounds.";
        lastUpdateTime = TimeController.SystemNow;

        SharedAssetSync.DoSync(this, webServiceController, cancellationToken);
    }

    protected override Job CreateJob()
    {
        return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
    }
    
    /// <summary>
    /// Notify the item was removed.
    /// </summary>
    /// <param name="id"></param>
    public void NotifyItemRemoved(Guid id)
    {
        lock (syncLock)
        {
            // The removal is done, so the id is no longer reported.
            itemsToRemove.Remove(id);
        }
    }
    
    /// <summary>
    /// Notify the item is being updated
    /// </summary>
    /// <param name="id"></param>
    public void NotifyItemUpdating(Guid id)
    {
    }
    
    /// <summary>
    /// Notify the item was updated
    /// </summary>
    /// <param name="id"></param>
    /// <param name="version"></param>
    public void NotifyItemUpdated(Guid id, string version)
    {
        // Setting the version clears IsUpdated. The following ConfigChanged gets the project saved
        // without scheduling another sync.
        var existingItem = this.backgroundService.Backgrounds.FirstOrDefault(i => i.Id == id);
        if (existingItem != null)
        {
            existingItem.RowVersion = version;
            existingItem.NotifyConfigChanged();
        }
    }
    
    /// <summary>
    /// Determine if we can upload an item to the backend webservice 
    /// </summary>
    public bool CanAddItem(Guid id)
    {
        return true;
    }
    
    /// <summary>
    /// Add the specified item to the backgrounds service.
    /// </summary>
    /// <param name="item"></param>
    public void AddItem(SharedAsset item)
    {
        try
        {
            // Only unknown ids are added. Existing ones are handled by UpdateItem.
            var existing = this.backgroundService.Backgrounds.FirstOrDefault(i => i.Id == item.Id);
            if (existing == null)
            {
                // Download the blob
                if (item.Blobs != null)
                {
                    foreach (var blob in item.Blobs)
                    {
                        // Blobs are downloaded first because the factory throws when the file is
                        // missing.
                        DownloadFile(blob);
                    }
                }
                
                // Create new background
                var background = BackgroundFactory.Create(item.Element);
                // Set before AddItem so OnBackgroundAdded sees IsUpdated false and does not
                // schedule a sync.
                background.RowVersion = item.Version;
                
                this.backgroundService.AddItem(background);
                background.LoadFile();
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.WriteLine($"Failed to add new background from network: {ex.Message}");
        }
    }
    
    /// <summary>
    /// Determine if the associated asset can be removed 
    /// </summary>
    public bool CanRemoveItem(Guid id)
    {
        return true;
    }
    
    /// <summary>
    /// Remove the specified item from the backgrounds service.
    /// </summary>
    /// <param name="id"></param>
    public void RemoveItem(Guid id)
    {
        var background = this.backgroundService.Backgrounds.FirstOrDefault(i => i.Id == id);
        if (background != null)
        {
            this.backgroundService.RemoveItem(background);
        }
    }
    
    /// <summary>
    /// Update the specified item for the backgrounds service.
    /// </summary>
    /// <param name="item"></param>
    public void UpdateItem(SharedAsset item)
    {
        try
        {
            var existing = this.backgroundService.Backgrounds.FirstOrDefault(i => i.Id == item.Id);
            if (existing != null)
            {
                // Download the blob before creating, the file must exist
                if (item.Blobs != null)
                {
                    foreach (var blob in item.Blobs)
                    {
                        DownloadFile(blob);
                    }
                }

                var updated = BackgroundFactory.Create(item.Element);

                // AssignFrom does not copy RowVersion, so it is set here. The ConfigChanged below
                // then does not schedule a sync.
                existing.RowVersion = item.Version;

                // Compared before AssignFrom overwrites both values.
                bool updateFile = existing.FileName != updated.FileName || existing.FileSignature != updated.FileSignature;

                existing.AssignFrom(updated);

                if (updateFile && item.Blobs != null && item.Blobs.Count > 0)
                {
                    // DownloadFile skips the copy when the local hash already matches.
                    DownloadFile(item.Blobs[0]);
                    existing.LoadFile();
                }

                existing.NotifyConfigChanged();
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.WriteLine($"Failed to update background item from network: {ex.Message}");
        }
    }

    public void DownloadFiles(IReadOnlyList<IDbBlob> blobs)
    {
        // Null or empty lists are ignored.
        if (blobs == null || blobs.Count == 0)
            return;

        foreach (var blob in blobs)
        {
            DownloadFile(blob);
        }
    }

    private void DownloadFile(IDbBlob blob)
    {
        // The digest must match what FileHelpers.GetFileHash produces, or the file is downloaded
        // every time.
        if (LocalFileExists(blob.FileName, blob.Digest))
            return;

        // A bare file name has an empty directory part, and CreateDirectory throws for that.
        Directory.CreateDirectory(Path.GetDirectoryName(blob.FileName));

        using (var inputStream = blob.CreateStream())
        using (var outputStream = new FileStream(blob.FileName, FileMode.Create, FileAccess.Write))
        {
            System.Diagnostics.Trace.WriteLine("Downloading " + blob.FileName);
            inputStream.CopyTo(outputStream);
        }

        // Gives the local file the blob's modification time.
        File.SetLastWriteTimeUtc(blob.FileName, blob.LastModifiedUtc);
    }

    private bool LocalFileExists(string fileName, string fileSignature) =>
        File.Exists(fileName) && fileSignature == FileHelpers.GetFileHash(fileName);

    /// <summary>
    /// Determine whether this service can upload
    /// </summary>
    /// <returns>True if this service can upload</returns>
    public bool UploadsLicensed => true;
}
