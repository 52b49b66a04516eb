/*
 * Gives a name to each of the 39 zero-based field positions of a V1.2 record, from Id at 0 to
 * CheckSum at 38, contiguous and without repeats.
 */
namespace ElleVo.IO.PipelayInput.DataSentences
{
    /// <summary>
    /// Fields for PipelayInput V1.2 format.
    /// </summary>
    public enum PipelayInputV1_2Fields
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
        VesselHeading = 30,
        /// <summary>
        /// The only member absent from V1.1; every member after it is one higher than its V1.1
        /// counterpart, e.g. VesselHeave is 34 here and 33 there, so indexes past 30 from one enum
        /// do not fit the other.
        /// </summary>
        VesselRateOfTurn = 31,
        VesselPitch = 32,
        VesselRoll = 33,
        VesselHeave = 34,
        LowerTenEasting = 35,
        LowerTenNorthing = 36,
        LowerTenHeight = 37,
        CheckSum = 38,
    }
}
