using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// Second 16-bit feature word.
    /// </summary>
    [Flags]
    public enum Features2 : ushort
    {
        None = 0x0000,
        Auv = 0x0001, // FEATURE_ADVANCED_AUV                                                          (2nd feature bit  0)
        AdjustmentQc = 0x0002, // FEATURE_ADVANCED_ADJ_QC                                              (2nd feature bit  1)
        UsblCalibration = 0x0004, // FEATURE_ADVANCED_UTILITIES                                        (2nd feature bit  2)
        DvlCalibration = 0x0008, // used to be FEATURE_ADVANCED_LASERQC                                (2nd feature bit  3)
        VeriposQc = 0x0010, // used to be FEATURE_ADVANCED_UXOQC                                       (2nd feature bit  4)
        DepthMonitoring = 0x0020, // FEATURE_ADVANCED_SENSORQC                                         (2nd feature bit  5)
        PoseEstimation = 0x0040, // FEATURE_ADVANCED_POSEDISPLAY                                       (2nd feature bit  6)
        SeismicQC = 0x0080, // FEATURE_ADVANCED_SEISMIC_QC                                             (2nd feature bit  7)
        AssetManagement = 0x0100, // FEATURE_ADVANCED_ASSET                                            (2nd feature bit  8)
        SubseaStructures = 0x0200, // FEATURE_ADVANCED_STRUCTURES                                      (2nd feature bit  9)
        SimOps = 0x0400, // FEATURE_SIMOPS                                                             (2nd feature bit 10)
        WanNetworkServices = 0x0800, // Client side use of QLS  FEATURE_ADVANCED_QCLIENT                (2nd feature bit 11)
        /// <summary>
        /// The dongle bit is independent of whether any driver exists.
        /// </summary>
        Flowit = 0x1000, // FlowIt driver doesn't have an HDF  FEATURE_ADVANCED_FLOWIT                   (2nd feature bit 12)
        VisualPosition = 0x2000, // FEATURE_ADVANCED_CAMERA                                            (2nd feature bit 13)
        /// <summary>
        /// Bits 14 and 15 are defined but unused.
        /// </summary>
        Reserved14 = 0x4000, // not used yet                                                           (2nd feature bit 14)
        Reserved15 = 0x8000, // not used yet                                                           (2nd feature bit 15)
        /// <summary>
        /// All is 0xfff, twelve bits: it omits Flowit, VisualPosition and the two reserved bits, so
        /// All does not include every flag.
        /// </summary>
        All = 0xfff
    };
}
