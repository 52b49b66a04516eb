/*
 * Keeps the local AIS service configuration in step with one shared copy kept in a Redis-backed
 * store, running its work as a ReliableDataLink job. Load subscribes to a pub/sub channel and to
 * the service's ConfigChanged event, then calls LoadTimer with zero delay. Notifications from
 * other instances call LoadTimer with a delay from Random() on 500 ms, and local changes with an
 * empty RowVersion call it after 100 ms. DoSync compares the local RowVersion with the remote
 * version to decide whether to add, push or pull the config. After an add or a push it publishes
 * LocalServiceId so that other instances resync.
 */
using System;
using System.Diagnostics;
using System.Threading;
using ElleVo.Ais.Models;
using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Ais.NetworkService
{
    internal class AisConfigSyncService : ReliableDataLink
    {
        /// <summary>
        /// Channel and store key used by Load, Unload and DoSync; all three must agree for
        /// notifications to match the stored item.
        /// </summary>
        private const string TypeNamespace = "aisconfig";

        private static readonly Guid ConfigTypeId = new Guid("F3BCCAD7-EF08-47A4-81C0-9B8E3F101DB2");
        private static readonly Guid ConfigServiceId = new Guid("3BA4D695-0767-4A80-9E17-F0F51A86D71A");

        private IAisService service;
        private readonly IWebServiceController webServiceController;

        public AisConfigSyncService(IAisService service, IWebServiceController webServiceController) : base(
            webServiceController.JobRunner)
        {
            this.service = service;
            this.webServiceController = webServiceController;

            // A new Guid for each instance; DoSync publishes it after writing, and OnRemoteChange
            // compares against it to recognise its own messages.
            LocalServiceId = Guid.NewGuid();
        }

        public override Guid Id => ConfigServiceId;

        public override string Name => "AisDisplayConfig";

        public override string Description => Name;

        public Guid AssetTypeId => ConfigTypeId;

        public Guid LocalServiceId { get; }

        public void OnRemoteChange(string channel, Guid sender)
        {
            // A message carrying our own id comes from our own add or push, so reloading the
            // config we just wrote is skipped.
            if (sender != LocalServiceId)
                LoadTimer(TimeSpan.FromMilliseconds(500).Random());
        }

        public void Load()
        {
            webServiceController.PubSubClient.Subscribe<Guid>(webServiceController.GetNamespace(TypeNamespace), OnRemoteChange);
            service.ConfigChanged += OnConfigChanged;

            LoadTimer(TimeSpan.Zero);
        }

        public void Unload()
        {
            webServiceController.PubSubClient.Unsubscribe(webServiceController.GetNamespace(TypeNamespace));
            service.ConfigChanged -= OnConfigChanged;
        }

        /// <summary>
        /// Unload must detach this handler, because Load attaches it again and a second attachment
        /// would call LoadTimer twice per change.
        /// </summary>
        private void OnConfigChanged(object sender, EventArgs e)
        {
            // An empty RowVersion marks a local edit that has not been pushed yet; DoSync then
            // takes the push branch. A pulled config is given the non-blank remote version before
            // UpdateConfig, so it does not fail this test.
            if (service.Config.RowVersion == "")
                LoadTimer(TimeSpan.FromMilliseconds(100));
        }

        private void DoSync(CancellationToken cancellationToken)
        {
            lastMessage = "Synchronize ais static config.";
            lastUpdateTime = TimeController.SystemNow;
            var pubsubNotification = false;

            // A new store client is built on every run, so nothing from the previous run is
            // reused.
            var redis = SingleAssetServiceFactory.CreateRedis(TypeNamespace, webServiceController);
            var remoteVersion = redis.GetVersion();

            if (string.IsNullOrWhiteSpace(remoteVersion))
            {
                // No remote version means no shared copy exists yet. The local config is written
                // as XML under the AisServiceConfig element, and the version returned becomes the
                // local RowVersion.
                Trace.WriteLine("Add network ais static configuration.");

                var newRow = redis.AddItem(service.Config.ToXElement("AisServiceConfig").ToString(), null);
                service.Config.RowVersion = newRow;
                service.NotifyConfigChanged();

                pubsubNotification = true;
            }
            else if (service.Config.RowVersion == "")
            {
                // A remote copy exists but the local copy was edited (its RowVersion is empty), so
                // the local copy overwrites it. This test must come before the version comparison,
                // or a local edit would be replaced by the remote copy.
                Trace.WriteLine("Push network ais static configuration.");
                var newRow = redis.UpdateItem(service.Config.ToXElement("AisServiceConfig").ToString(), null);
                service.Config.RowVersion = newRow;
                service.NotifyConfigChanged();

                pubsubNotification = true;
            }
            else if (service.Config.RowVersion != remoteVersion || service.Config.RowVersion == "--")
            {
                // The local copy is stale, for example local "v3" against remote "v4", or it holds
                // "--". The remote XML is parsed into a new config, stamped with the remote
                // version and applied through UpdateConfig.
                Trace.WriteLine("Pull network ais static configuration.");
                var config = new AisServiceConfig();
                config.FromXElement(System.Xml.Linq.XElement.Parse(redis.GetConfig()));
                config.RowVersion = remoteVersion;

                service.UpdateConfig(config, true);
            }


            // Only an add or a push publishes. A pull stays silent, so instances do not keep
            // triggering each other.
            if (pubsubNotification)
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(TypeNamespace), LocalServiceId);

        }

        protected override Job CreateJob()
        {
            // DoSync is the job body, and the completion and exception handlers come from the base
            // class.
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }
    }
}
