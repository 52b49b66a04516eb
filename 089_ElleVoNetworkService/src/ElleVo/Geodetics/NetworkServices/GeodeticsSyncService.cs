/*
 * Keeps the local geodesy configuration in step with a shared network copy stored under the
 * "geodesy" namespace, and tells other instances about changes through pub/sub. Load subscribes to
 * remote notifications, hooks the local Geodesy.Changed event and starts an immediate sync. Each
 * sync runs DoSync as a job on the controller's JobRunner. DoSync picks one of three paths: add
 * the local model when the network holds nothing, push it when the local RowVersion is empty, or
 * pull when the versions differ. Only add and push publish LocalServiceId, and OnRemoteChange
 * ignores its own id, so an instance does not answer its own publications.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Threading;
using ElleVo.Common.Time;
using ElleVo.Geodetics.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Geodetics.NetworkServices
{
    internal class GeodeticsSyncService : ReliableDataLink
    {
        private static readonly Guid GeodeticsTypeId = Guid.Parse("{65E7CF41-BEE3-4E23-B0ED-E3E328DE3DC8}");
        private static readonly Guid GeodeticsServiceId = Guid.Parse("{A231B1CF-23A3-4F19-B926-22C1B0EB588C}");
        private const string GeodesyTypeNamespace = "geodesy";

        private readonly GeodesyModule geodesyModule;
        private readonly IWebServiceController webServiceController;

        public GeodeticsSyncService(GeodesyModule geodesyModule, IWebServiceController webServiceController) : base(webServiceController.JobRunner)
        {
            this.geodesyModule = geodesyModule;
            this.webServiceController = webServiceController;
            // A fresh id per instance lets OnRemoteChange tell this instance's own publications
            // apart from those of other instances.
            LocalServiceId = System.Guid.NewGuid();
        }

        #region ServiceBase

        public override Guid Id => GeodeticsServiceId;
        public override String Name => "Geodetics";
        public override String Description => Name;
        public Guid AssetTypeId => GeodeticsTypeId;
        public Guid LocalServiceId { get; }

        /// <summary>
        /// Called by the pub/sub client when any instance publishes on the geodesy channel; the
        /// payload is the publisher's LocalServiceId.
        /// </summary>
        public void OnRemoteChange(string channel, System.Guid sender)
        {
            if (sender != LocalServiceId)
            {
                // Uses a randomized delay based on 500 ms, presumably so instances receiving the
                // same notification do not all hit the store at once.
                LoadTimer((TimeSpan.FromMilliseconds(500)).Random());
            }
        }

        /// <summary>
        /// Subscribes before the first sync so a change published by another instance during the
        /// initial sync still schedules a later one.
        /// </summary>
        public void Load()
        {
            webServiceController.PubSubClient.Subscribe<System.Guid>(webServiceController.GetNamespace(GeodesyTypeNamespace), OnRemoteChange);
            Geodesy.Changed += OnGeodesyChanged;
            // A zero delay runs the initial sync straight away, which also adds or pushes the
            // local model if the network copy needs it.
            LoadTimer(TimeSpan.Zero);
        }

        public void Unload()
        {
            webServiceController.PubSubClient.Unsubscribe(webServiceController.GetNamespace(GeodesyTypeNamespace));
            Geodesy.Changed -= OnGeodesyChanged;
        }

        /// <summary>
        /// Only local changes whose model has an empty RowVersion schedule a sync; DoSync then
        /// takes the push path for that state.
        /// </summary>
        private void OnGeodesyChanged(object sender, EventArgs e)
        {
            if (geodesyModule.GeodesyModel.RowVersion == "")
            {
                LoadTimer(TimeSpan.FromMilliseconds(100));
            }
        }

        #endregion

        /// <summary>
        /// Example: remote version "7" with local "5" pulls and sets local to "7"; remote "7" with
        /// local "" pushes and stores the returned version.
        /// </summary>
        private void DoSync(CancellationToken cancellationToken)
        {
            lastMessage = "Synchronize geodetics.";
            lastUpdateTime = TimeController.SystemNow;

            bool isNeedPublish = false;

            // Creates the Redis-backed store on every run, so each sync reads the current network
            // version rather than a cached one.
            var dataService = SingleAssetServiceFactory.CreateRedis(GeodesyTypeNamespace, webServiceController);
            var mapVersion = dataService.GetVersion();
            // No network version yet means no shared copy exists, so the local model becomes the
            // first one.
            if (String.IsNullOrWhiteSpace(mapVersion))
            {
                Trace.WriteLine($"Add network geodesy configuration.");
                var rowVersion = dataService.AddItem(geodesyModule.GeodesyModel.ToXElement("Geodesy").ToString());
                // The stored RowVersion is what later syncs compare against mapVersion, so it is
                // saved to config right after the write.
                geodesyModule.GeodesyModel.RowVersion = rowVersion;
                GeodesyModule.SaveConfig(geodesyModule.GeodesyModel);
                isNeedPublish = true;
            }
            else if (geodesyModule.GeodesyModel.RowVersion == "")
            {
                Trace.WriteLine($"Push network geodesy configuration.");
                var rowVersion = dataService.UpdateItem(geodesyModule.GeodesyModel.ToXElement("Geodesy").ToString());
                geodesyModule.GeodesyModel.RowVersion = rowVersion;
                GeodesyModule.SaveConfig(geodesyModule.GeodesyModel);
                isNeedPublish = true;
            }
            else if ((geodesyModule.GeodesyModel.RowVersion != mapVersion) || (geodesyModule.GeodesyModel.RowVersion == "--"))
            {
                Trace.WriteLine($"Pull network geodesy configuration.");
                var geodesyConfig = dataService.GetConfig();
                var geodesyModel = GeodesyModel.FromConfig(XElement.Parse(geodesyConfig));
                 // AssignFrom copies the parsed values into the existing model object instead of
                 // replacing it, so other code holding GeodesyModel keeps a valid reference.
                 geodesyModule.GeodesyModel.AssignFrom(geodesyModel);
                 geodesyModule.GeodesyModel.RowVersion = mapVersion;
                 GeodesyModule.SaveConfig(geodesyModule.GeodesyModel);
            }

            // Pulls do not publish, so receiving a change does not start a new round of
            // notifications.
            if (isNeedPublish)
            {
                webServiceController.PubSubClient.Publish(
                    webServiceController.GetNamespace(GeodesyTypeNamespace), LocalServiceId);
            }
        }

        protected override Job CreateJob()
        {
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }
    }
}
