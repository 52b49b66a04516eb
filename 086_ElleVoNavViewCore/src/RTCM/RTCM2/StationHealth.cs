namespace ElleVo.NavViewCore.RTCM.RTCM2;

/// <summary>
/// The values are bit patterns built from bits 2, 1 and 0; scale factor 1.0 is all bits clear.
/// </summary>
public enum StationHealth
{
    ReferenceStationNotWorking      = (1 << 2) | (1 << 1) | (1 << 0),
    ReferenceStationTransmissionNotMonitored = (1 << 2) | (1 << 1),
    UDRESCaleFactor01               = (1 << 2) | (1 << 0),
    UDREScaleFactor02               = 1 << 2,
    UDREScaleFactor03               = (1 << 1) | (1 << 0),
    UDREScaleFactor05               = 1 << 1,
    UDREScaleFactor075              = 1 << 0,
    UDREScaleFactor10               = 0
}
