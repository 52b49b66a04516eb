namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.Xml.Linq;

    using ElleVo.Common.Units;
    using ElleVo.ConnectionService.Interfaces;
    using ElleVo.LaybackConnection.ViewModels;
    using ElleVo.NavViewCore.Guidance;
    using ElleVo.NetworkService.DataLinks.Models;
    using ElleVo.NetworkService.Models;

    /// <summary>
    /// A layback shared by another instance. Its configuration arrives with the connection's
    /// element; the reference, route and monitor that it names are shared guidance objects, so the
    /// touchdown is followed here the same way as on the instance that owns it.
    /// </summary>
    internal class RemoteLayback : Layback
    {
        internal const string SerializationTypeName = "RemoteLaybackConnection";

        private readonly LaybackTracker tracker;
        private LocalLaybackConfig config = new LocalLaybackConfig();

        public RemoteLayback(Guid id)
            : base(id)
        {
            isLocal = false;
            tracker = new LaybackTracker(this);
            ConnectionViewModelFactory = new RemoteLaybackViewModelFactory(this);
        }

        public override IConnectionViewModelFactory ConnectionViewModelFactory { get; }

        public IGuidanceObject ReferenceGuidanceSource => tracker.ReferenceBody ?? LaybackTracker.FindGuidanceBody(config.ReferenceGuidanceSourceId);

        public IGuidanceObject TouchdownMonitorGuidanceSource => tracker.TouchdownMonitorBody ?? LaybackTracker.FindGuidanceBody(config.TouchdownMonitorGuidanceSourceId);

        public IGuidanceRoute Route => tracker.Route ?? LaybackTracker.FindGuidanceRoute(config.LaybackRouteId);

        public Length CorridorWidth => config.CorridorWidth;

        public bool MonitorTouchdown => config.MonitorTouchdown;

        internal override string GetSerializationTypeName() => SerializationTypeName;

        public override IDataLink CreateNetworkServiceClient(IWebServiceController networkService) => null;

        /// <summary>
        /// The owner's settings are kept with the element, so a remote copy written out and read
        /// back (or passed on) still names the same reference and route.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            config.AddToXElement(element);
            return element;
        }

        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);
            var newConfig = new LocalLaybackConfig();
            newConfig.FromXElement(element);
            config = newConfig;
            LaybackHeadingOffset = config.LaybackHeadingOffset;
            LaybackValue = config.LaybackValueModel.GetLayback(Length.Empty);
        }

        public override void ApplyNetworkConfiguration(XElement element)
        {
            base.ApplyNetworkConfiguration(element);
            tracker.Apply(config);
            NotifyConfigChanged();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            LoadDataSource();
            tracker.Apply(config);
        }

        public override void Unload()
        {
            tracker.Detach();
            UnloadDataSources();
            base.Unload();
        }
    }
}
