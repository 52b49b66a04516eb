/*
 * Keeps the local survey line collection in step with the network as a reliable data link. Local
 * adds, flagged changes and removals call LoadTimer with a short delay, as do change notices on
 * the pub/sub channel that come from other senders. The job from CreateJob then runs the shared
 * asset sync. That sync calls back into this class to read local items and pending removals, and
 * to add, update or remove lines using network data. Load attaches the handlers and Unload
 * detaches the same ones. The removal list is shared between event handlers and the sync, so one
 * lock guards it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Routes;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.SurveyLines.Models;
using ElleVo.SurveyLines;

namespace ElleVo.SurveyLines.NetworkServices
{
    class SurveyLineSyncService
        : ReliableDataLink, IAssetSyncService
    {
        /// <summary>
        /// Fixed identity of this data link, returned by Id; unlike LocalServiceId it is the same
        /// for every instance.
        /// </summary>
        private static readonly Guid ServiceId = new Guid("{A166E678-204A-4D7A-9CF5-7FFF6DE2C0B1}");
        private const string ServiceName = "Survey Lines synchronization.";
        private const string ServiceDescription = "Survey lines synchronization network service client";
        
        /// <summary>
        /// Identifies survey lines as an asset type; the namespace below is passed to GetNamespace
        /// to name the pub/sub channel.
        /// </summary>
        private static readonly Guid SurveyLineTypeId = new Guid("D1D67FAB-450D-490E-9991-F6CE6DEDBB58");
        private const string SurveyLineTypeNamespace = "surveyline";
        
        private readonly ISurveyLineService surveyLineService;
        private readonly IWebServiceController webServiceController;
        private readonly object syncLock;
        /// <summary>
        /// Ids of lines removed locally that are still pending; ids leave the list only through
        /// NotifyItemRemoved.
        /// </summary>
        private readonly List<Guid> itemsToRemove;

        public SurveyLineSyncService(ISurveyLineService surveyLineService, IWebServiceController webServiceController)
            : base(webServiceController.JobRunner)
        {
            this.surveyLineService = surveyLineService;
            this.webServiceController = webServiceController;
            // A new id per instance lets OnRemoteChange skip notices tagged with this instance's
            // own id.
            LocalServiceId = Guid.NewGuid();
            syncLock = new object();
            itemsToRemove = new List<Guid>();
        }

        public override Guid Id => ServiceId;

        public override string Name => ServiceName;

        public override string Description => ServiceDescription;

        public Guid AssetTypeId => SurveyLineTypeId;

        public string AssetTypeNamespace => SurveyLineTypeNamespace;

        public Guid LocalServiceId { get; }

        public IEnumerable<ISharedAsset> LocalItems
        {
            // The lines are wrapped lazily, so the sync sees the collection as it stands when it
            // enumerates.
            get { return surveyLineService.SurveyLines.Select(i => (ISharedAsset)new SurveyLineAsset(i)); }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while handlers keep
        /// adding ids.
        /// </summary>
        public IEnumerable<Guid> ItemsToRemove { get { lock (syncLock) { return itemsToRemove.ToList(); } } }

        private void OnSurveyLineAdded(object sender, EventArgs<SurveyLine> e)
        {
            // Hooking the new line makes its later edits schedule a sync, and a line already
            // flagged IsUpdated schedules one at once.
            e.Value.Changed += OnSurveyLineChanged;
            if (e.Value.IsUpdated)
                LoadTimer(TimeSpan.Zero);
        }

        private void OnSurveyLineRemoved(object sender, EventArgs<SurveyLine> e)
        {
            lock (syncLock)
            {
                // The id is recorded before the handler is detached and the sync is scheduled, so
                // the sync finds it in ItemsToRemove.
                itemsToRemove.Add(e.Value.Id);
            }
            e.Value.Changed -= OnSurveyLineChanged;
            LoadTimer(TimeSpan.FromMilliseconds(1000));
        }

        private void OnSurveyLineChanged(object sender, EventArgs e)
        {
            var value = sender as SurveyLine;
            // Changes with IsUpdated false schedule nothing; SurveyLineViewModel.SaveChanges sets
            // the flag for edits saved from the editor.
            if (value != null && value.IsUpdated)
                LoadTimer(TimeSpan.FromMilliseconds(500));
        }

        public void OnRemoteChange(string channel, Guid sender)
        {
            // Notices from this instance's own id are ignored; any other sender schedules a sync
            // after a randomized delay derived from 500 ms.
            if (sender != LocalServiceId)
                LoadTimer(TimeSpan.FromMilliseconds(500).Random());
        }

        public void Load()
        {
            // Lines already present are hooked here; lines added later are hooked in
            // OnSurveyLineAdded.
            foreach (var item in surveyLineService.SurveyLines)
                item.Changed += OnSurveyLineChanged;
            surveyLineService.SurveyLineAdded += OnSurveyLineAdded;
            surveyLineService.SurveyLineRemoved += OnSurveyLineRemoved;
            webServiceController.PubSubClient.Subscribe<Guid>(
                webServiceController.GetNamespace(AssetTypeNamespace),
                OnRemoteChange);
            // Schedules an initial sync so the collection is reconciled soon after loading.
            LoadTimer(TimeSpan.FromMilliseconds(500));
        }

        public void Unload()
        {
            surveyLineService.SurveyLineAdded -= OnSurveyLineAdded;
            surveyLineService.SurveyLineRemoved -= OnSurveyLineRemoved;
            foreach (var item in surveyLineService.SurveyLines)
                item.Changed -= OnSurveyLineChanged;
            // Mirrors Load by dropping the channel subscription.
            webServiceController.PubSubClient.Unsubscribe(
                webServiceController.GetNamespace(AssetTypeNamespace));
        }

        private void DoSync(CancellationToken cancellationToken)
        {
            // The base link's status fields are set before the shared sync runs.
            lastMessage = "Synchronize survey lines.";
            lastUpdateTime = TimeController.SystemNow;
            SharedAssetSync.DoSync(this, webServiceController, cancellationToken);
        }

        protected override Job CreateJob()
        {
            // DoSync is the job body; completion and exceptions go to the base handlers.
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }

        public void NotifyItemRemoved(Guid id)
        {
            lock (syncLock)
            {
                // Clears a pending removal; an id that is not in the list is a no-op.
                itemsToRemove.Remove(id);
            }
        }

        public void NotifyItemUpdating(Guid id)
        {
        }

        public void NotifyItemUpdated(Guid id, string version)
        {
            // Stores the given version on the matching line and calls NotifyChanged; an id with no
            // local line is skipped.
            var item = surveyLineService.SurveyLines.FirstOrDefault(i => i.Id == id);
            if (item == null)
                return;
            item.RowVersion = version;
            item.NotifyChanged();
        }

        public bool CanAddItem(Guid id)
        {
            return true;
        }

        public void AddItem(SharedAsset item)
        {
            try
            {
                // A line that already exists by id is left untouched, so a duplicate add never
                // creates a second copy. Parse or add errors are traced here instead of reaching
                // the caller.
                var matchedSurveyLine = surveyLineService.SurveyLines.FirstOrDefault(i => i.Id == item.Id);
                if (matchedSurveyLine == null)
                {
                    var surveyLine = new SurveyLine(item.Element);
                    // The version comes from the network asset, not from the parsed element.
                    surveyLine.RowVersion = item.Version;
                    surveyLineService.Add(surveyLine);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(
                    "Failed to add new surveyLine from network: {0}", e.Message));
            }
        }

        public bool CanRemoveItem(Guid id)
        {
            return true;
        }

        public void RemoveItem(Guid id)
        {
            var matchedSurveyLine = surveyLineService.SurveyLines.FirstOrDefault(i => i.Id == id);
            // An unknown id is ignored.
            if (matchedSurveyLine != null)
                surveyLineService.Remove(matchedSurveyLine);
        }

        public void UpdateItem(SharedAsset item)
        {
            try
            {
                var matchedSurveyLine = surveyLineService.SurveyLines.FirstOrDefault(i => i.Id == item.Id);
                if (matchedSurveyLine != null)
                {
                    // The element is parsed into a temporary line and its fields are copied onto
                    // the existing instance, so references to that instance stay valid.
                    var surveyLine = new SurveyLine(item.Element);
                    matchedSurveyLine.RowVersion = item.Version;
                    matchedSurveyLine.Name = surveyLine.Name;
                    matchedSurveyLine.Description = surveyLine.Description;
                    matchedSurveyLine.Graphics.AssignFrom(surveyLine.Graphics);
                    matchedSurveyLine.SetNodes(surveyLine.Nodes);
                    // Notifications are raised only after every field has been copied.
                    matchedSurveyLine.Graphics.NotifyChanged();
                    matchedSurveyLine.NotifyChanged();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(
                    "Failed to update surveyLine from network: {0}", e.Message));
            }
        }

        public bool UploadsLicensed => true;
    }
}
