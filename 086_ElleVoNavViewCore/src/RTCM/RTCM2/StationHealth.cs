namespace ElleVo.NavViewCore.RTCM.RTCM2;

/// <summary>
/// The values are bit patterns built from bits 8, 4 and 0; scale factor 1.0 is all bits clear.
/// </summary>
public enum StationHealth
{
    ReferenceStationNotWorking      = (1 << 8) | (1 << 4) | (1 << 0),
    ReferenceStationTransmissionNotMonitored = (1 << 8) | (1 << 4),
    UDRESCaleFactor01               = (1 << 8) | (1 << 0),
    UDREScaleFactor02               = 1 << 8,
    UDREScaleFactor03               = (1 << 4) | (1 << 0),
    UDREScaleFactor05               = 1 << 4,
    UDREScaleFactor075              = 1 << 0,
    UDREScaleFactor10               = 0
}
