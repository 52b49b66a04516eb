using System;
using System.ComponentModel;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// First 16-bit feature word read from the dongle; each flag is one bit, matching the bit
    /// numbers in the comments.
    /// </summary>
    [Flags]
    enum Features1 : ushort
    {
        // 1st 16 reserved for quoted system Features                                                    (old bit number)
        None = 0x0000,
        /// <summary>
        /// Description gives the display name; flags without one are shown by name.
        /// </summary>
        [Description("Real-time IO")]
        RealTimeDeviceIO = 0x0001, // Real Time Device IO       FEATURE_ADVANCED_RTDEVICEIO           (1st feature bit 0)
        NetworkServices = 0x0002, // Network Services          FEATURE_NETWORK_SERVICES              (1st feature bit 1)
        Reserved2 = 0x0004, // Reserved-2                                                              (1st feature bit 2)
        [Description("Anchor Management")]
        AnchorManagement = 0x0008, // Anchor Management Module  FEATURE_ADVANCED_ANCHOR               (1st feature bit 3)
        AHV = 0x0010, // AHV  FEATURE_ADVANCED_AHV                                                     (1st feature bit 4)
        OrcaFlex = 0x0020, // ORCAFLEX                                                                (1st feature bit 5)
        Ixmebex6G = 0x0040, // Ixmebex6G             FEATURE_ADVANCED_IXMEBEX6G                  (1st feature bit 6)
        /// <summary>
        /// ADCP and laser profiling share one old feature constant but use separate bits here.
        /// </summary>
        AdcpProfiling = 0x0080, // ADCP Profiling                        FEATURE_ADVANCED_PROFILER     (1st feature bit 7)
        LaserProfiling = 0x0100, // Laser Profiling                      FEATURE_ADVANCED_PROFILER     (1st feature bit 8)
        PipeLay = 0x0200, // PIPE_LAY                                                                   (1st feature bit 9)
        [Description("Lazy Wave")]
        LazyWaveRiserMonitoring = 0x0400, // Lazy Wave                    FEATURE_ADVANCED_FRONTMU      (1st feature bit 10)
        [Description("CEMS")]
        CableExitMonitoring = 0x0800, // Cable Exit Monitoring            FEATURE_ADVANCED_CABLELAY     (1st feature bit 11)
        [Description("PEMS")]
        PipeExitMonitoring = 0x1000, // Pipe Exit Monitoring              FEATURE_ADVANCED_BENDSTIFFENERS (1st feature bit 12)
        NodeDashboard = 0x2000, // Node Dashboard                                                       (1st feature bit 13)
        MissionPlanning = 0x4000, // Mission Planning                                                   (1st feature bit 14)
        MissionControl = 0x8000, // Mission Control                                                     (1st feature bit 15)
        /// <summary>
        /// All sets every bit, including Reserved2.
        /// </summary>
        All = 0xffff
    };
}
