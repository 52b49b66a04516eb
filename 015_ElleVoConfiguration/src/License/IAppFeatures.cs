/*
 * Read-only licence flags, one count and a nested group of Connect flags. Every member is a
 * getter, so consumers can only read these values and each implementation decides how they are
 * set.
 */
namespace ElleVo.Configuration.License
{
    /// <summary>
    /// Licensed feature flags of the application, read by the parts that offer those features.
    /// </summary>
    public interface IAppFeatures
    {
        bool HasRealTimeIO { get; }

        /// <summary>
        /// VehicleRestrictionCount pairs with this flag; the interface does not say what the count
        /// means when the flag is false.
        /// </summary>
        bool HasVehicleCountRestriction { get; }

        int VehicleRestrictionCount { get; }

        bool HasNetworkServices { get; }

        bool HasAHV { get; }

        bool HasAnchorManagement { get; }

        bool HasIxmebex6G { get; }

        bool HasUsblCalibration { get; }

        bool HasDvlCalibration { get; }

        bool HasOrcaFlex { get; }

        bool HasCableExitMonitoring { get; }

        bool HasPipeExitMonitoring { get; }

        bool HasAdcpProfiling { get; }

        bool HasLaserProfiling { get; }

        bool HasPipelay { get; }

        bool HasNodeDashboard { get; }

        bool HasMissionPlanning { get; }

        bool HasMissionControl { get; }

        bool HasLazyWaveRiserMonitoring { get; }

        bool HasAdjustmentQc { get; }

        bool HasGnssQc { get; }

        bool HasAuv { get; }

        bool HasDepthMonitoring { get; }

        bool HasPoseEstimation { get; }

        bool HasSeismicQC { get; }

        bool HasAssetManagement { get; }

        bool HasSubseaStructures { get; }

        bool HasSimOps { get; }

        bool HasWanNetworkServices { get; }

        bool HasFlowit { get; }

        bool HasVisualPosition { get; }

        /// <summary>
        /// The Connect flags live in a separate object, and only that object offers a way to clear
        /// them, SetAsDemo.
        /// </summary>
        IConnectFeatures ConnectFeatures { get; }
    }
}
