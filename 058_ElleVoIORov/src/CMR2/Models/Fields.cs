namespace ElleVo.IO.Rov.CMR2.Models
{
    /// <summary>
    /// The position of each field in a CMR2 $ROV line, used as the array index by Helpers.Get.
    /// Field 0 is the "$ROV" header; the fifteen readings follow in the order CMR2DataSentence reads
    /// them, so a line needs at least sixteen fields.
    /// </summary>
    internal enum Fields
    {
        Header,
        VehicleRoll,
        VehiclePitch,
        VehicleHeading,
        JetPortBurialDepth,
        CableTrackerDoB,
        CableTrackerHorizOffset,
        CableTrackerVertOffset,
        CableTrackerAltitude,
        VehicleBurialDepth,
        CableTrackerSignal1,
        CableTrackerSignal2,
        CableTrackerSignal3,
        CableTrackerSignal4,
        CableTrackerErrorCode,
        VehicleDepth
    }
}
