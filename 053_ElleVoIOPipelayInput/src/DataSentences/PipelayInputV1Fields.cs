/*
 * Gives a name to each of the 38 zero-based field positions of a V1.1 record, from Id at 0 to
 * CheckSum at 37, contiguous and without repeats.
 */
namespace ElleVo.IO.PipelayInput.DataSentences
{
    /// <summary>
    /// Fields for PipelayInput V1.1 format.
    /// </summary>
    public enum PipelayInputV1Fields
    {
        Id = 0,
        Date = 1,
        Time = 2,
        EPSGCode = 3,
        PipeDCCTDPEasting = 4,
        PipeDCCTDPNorthing = 5,
        PipeDCCTDPDepth = 6,
        PipeDCCTDPFlag = 7,
        StructureTransponderEasting = 8,
        StructureTransponderNorthing = 9,
        StructureTransponderDepth = 10,
        ROV1Easting = 11,
        ROV1Northing = 12,
        ROV1Heading = 13,
        ROV1Pitch = 14,
        ROV1Roll = 15,
        ROV1Depth = 16,
        ROV1Altitude = 17,
        ROV1Temperature = 18,
        ROV2Easting = 19,
        ROV2Northing = 20,
        ROV2Heading = 21,
        ROV2Pitch = 22,
        ROV2Roll = 23,
        ROV2Depth = 24,
        ROV2Altitude = 25,
        ROV2Temperature = 26,
        VesselEasting = 27,
        VesselNorthing = 28,
        VesselHeight = 29,
        /// <summary>
        /// From 31 onward the layouts differ: V1.2 puts VesselRateOfTurn at 31, so VesselPitch
        /// through CheckSum sit one lower here than in that enum, e.g. CheckSum 37 versus 38.
        /// </summary>
        VesselHeading = 30,
        VesselPitch = 31,
        VesselRoll = 32,
        VesselHeave = 33,
        LowerTenEasting = 34,
        LowerTenNorthing = 35,
        LowerTenHeight = 36,
        CheckSum = 37,
    }
}
