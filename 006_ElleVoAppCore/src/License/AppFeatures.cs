/*
 * Stores the feature flags that decide what the licensed product may use, plus a vehicle
 * restriction count and a nested ConnectFeatures set. Setters are internal, so only this assembly
 * can change the values; the rest of the app reads them through IAppFeatures. AppConfiguration
 * owns the single instance and clears its flags in SetAsDemo. Because bool auto-properties default
 * to false and the int defaults to 0, a new instance starts with every feature off.
 */
using ElleVo.Configuration.License;

namespace ElleVo.AppCore.License
{
    class AppFeatures : IAppFeatures
    {
        /// <summary>
        /// ConnectFeatures is created here and its property has no setter, so the same nested
        /// object lives as long as this instance.
        /// </summary>
        public AppFeatures()
        {
            ConnectFeatures = new ConnectFeatures();
        }

        /// <summary>
        /// Like every flag below, this stays false until a license manager in this assembly sets
        /// it.
        /// </summary>
        public bool HasRealTimeIO
        {
            get; 
            internal set;
        }

        /// <summary>
        /// AppConfiguration.SetAsDemo leaves this and VehicleRestrictionCount unchanged.
        /// </summary>
        public bool HasVehicleCountRestriction
        {
            get;
            internal set;
        }

        public int VehicleRestrictionCount
        {
            get;
            internal set;
        }

        public bool HasNetworkServices
        {
            get;
            internal set;
        }

        public bool HasAHV
        {
            get;
            internal set;
        }

        public bool HasAnchorManagement
        {
            get;
            internal set;
        }

        public bool HasIxmebex6G
        {
            get;
            internal set;
        }

        public bool HasUsblCalibration
        {
            get;
            internal set;
        }

        public bool HasDvlCalibration
        {
            get;
            internal set;
        }

        public bool HasOrcaFlex
        {
            get;
            internal set;
        }

        public bool HasCableExitMonitoring
        {
            get;
            internal set;
        }

        public bool HasPipeExitMonitoring
        {
            get;
            internal set;
        }

        public bool HasAdcpProfiling
        {
            get;
            internal set;
        }

        public bool HasLaserProfiling
        {
            get;
            internal set;
        }

        public bool HasPipelay
        {
            get;
            internal set;
        }

        public bool HasNodeDashboard
        {
            get;
            internal set;
        }

        public bool HasMissionPlanning
        {
            get;
            internal set;
        }

        public bool HasMissionControl
        {
            get;
            internal set;
        }

        public bool HasLazyWaveRiserMonitoring
        {
            get;
            internal set;
        }

        public bool HasAdjustmentQc
        {
            get;
            internal set;
        }

        public bool HasGnssQc
        {
            get;
            internal set;
        }

        public bool HasAuv
        {
            get; 
            internal set;
        }

        public bool HasDepthMonitoring
        {
            get; 
            internal set;
        }

        public bool HasPoseEstimation
        {
            get;
            internal set;
        }

        public bool HasSeismicQC
        {
            get;
            internal set;
        }

        public bool HasAssetManagement
        {
            get;
            internal set;
        }

        public bool HasSubseaStructures
        {
            get;
            internal set;
        }

        public bool HasSimOps
        {
            get;
            internal set;
        }

        public bool HasWanNetworkServices
        {
            get;
            internal set;
        }

        public bool HasFlowit
        {
            get;
            internal set;
        }

        public bool HasVisualPosition
        {
            get;
            internal set;
        }

        /// <summary>
        /// Exposed through the interface type. Demo mode resets it through the
        /// ConnectFeatures.SetAsDemo call made by AppConfiguration.
        /// </summary>
        public IConnectFeatures ConnectFeatures { get; }
    }
}
