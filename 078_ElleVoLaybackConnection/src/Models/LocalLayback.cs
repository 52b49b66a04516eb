namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.Xml.Linq;

    using ElleVo.Common.Units;
    using ElleVo.ConnectionService.Interfaces;
    using ElleVo.Guidance.Models;
    using ElleVo.LaybackConnection.ViewModels;
    using ElleVo.NavViewCore.Guidance;
    using ElleVo.NetworkService.DataLinks.Models;
    using ElleVo.NetworkService.Models;

    /// <summary>
    /// A layback worked out on this instance: it follows the configured reference body and places
    /// the touchdown the layback length behind it. Other instances see it through the shared
    /// connection configuration (as a RemoteLayback).
    /// </summary>
    internal class LocalLayback : Layback
    {
        internal const string SerializationTypeName = "LocalLaybackConnection";

        private readonly LaybackTracker tracker;

        public LocalLayback(Guid id)
            : base(id)
        {
            isLocal = true;
            tracker = new LaybackTracker(this);
            LocalLaybackConfig = new LocalLaybackConfig();
            ConnectionViewModelFactory = new LocalLaybackViewModelFactory(this);
        }

        public override IConnectionViewModelFactory ConnectionViewModelFactory { get; }

        public LocalLaybackConfig LocalLaybackConfig { get; private set; }

        public ILaybackValueModel LaybackValueModel => LocalLaybackConfig.LaybackValueModel;

        public Length RunIn => LocalLaybackConfig.RunIn;

        public Length RunOut => LocalLaybackConfig.RunOut;

        public IGuidanceRoute Route => tracker.Route;

        internal override string GetSerializationTypeName() => SerializationTypeName;

        /// <summary>
        /// The layback travels to other instances with the connection configuration; it has no
        /// data link of its own.
        /// </summary>
        public override IDataLink CreateNetworkServiceClient(IWebServiceController networkService) => null;

        public IGuidanceBody FindGuidanceBody(Guid id) => LaybackTracker.FindGuidanceBody(id);

        public IGuidanceRoute FindGuidanceRoute(Guid id) => LaybackTracker.FindGuidanceRoute(id);

        /// <summary>
        /// Takes the new configuration and rejoins the reference, route and monitor it names.
        /// </summary>
        public void ApplyConfig(LocalLaybackConfig config)
        {
            LocalLaybackConfig = config ?? throw new ArgumentNullException(nameof(config));
            tracker.Apply(config);
            IsUpdated = true;
            NotifyConfigChanged();
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            LocalLaybackConfig.AddToXElement(element);
            return element;
        }

        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);
            var config = new LocalLaybackConfig();
            config.FromXElement(element);
            LocalLaybackConfig = config;
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            LoadDataSource();
            tracker.Apply(LocalLaybackConfig);
        }

        public override void Unload()
        {
            tracker.Detach();
            UnloadDataSources();
            base.Unload();
        }
    }
}
