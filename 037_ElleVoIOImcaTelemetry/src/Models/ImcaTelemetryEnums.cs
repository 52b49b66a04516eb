/*
 * Enumerations naming telemetry data kinds, their single-letter message identifiers, position
 * source and status codes, message purposes, and the fields of each message kind. Every enum here
 * takes implicit values from zero and ends in MaxLength, so MaxLength equals the count of members
 * before it.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.IO.ImcaTelemetry.Models;

public enum DataType
{
    Positioning,
    Stationing,
    Heading,
    Attitude,
    Bathy,
    Burial,
    Acoustic,
    Tow,
    Message,
    Auxiliary,
    MaxLength,
}

/// <summary>
/// Members follow the same order as DataType, so each letter shares its numeric value with the
/// matching DataType member; D and Bathy are both 4.
/// </summary>
public enum MessageId
{
    P,  // Positioning
    K,  // Stationing
    H,  // Heading
    R,  // Attitude
    D,  // Depth
    B,  // Burial
    A,  // Acoustic
    T,  // Tow
    M,  // Message
    X,  // Auxiliary
    MaxLength,
}

public enum PositionSource
{
    Unspecified,
    GPS,
    DGPS,
    RTK,
    USBL,
    LBL,
    MaxLength,
}

public enum PositionStatus
{
    Unspecified,
    Raw,
    Filtered,
    Derived,
    MaxLength,
}

public enum MessagePurpose
{
    Unspecified,
    Alarm,
    Warning,
    MaxLength,
}

public enum GeneralMessageField
{
    Header, Messages, Description, UtcTime, MaxLength,
}

public enum StationingMessageField
{
    LineName, Kp, Dcc, MaxLength,
}

public enum BathyMessageField
{
    Depth, Altitude, MaxLength,
}

public enum AttitudeMessageField
{
    Pitch, Roll, MaxLength,
}

public enum HeadingMessageField
{
    Heading, MaxLength,
}

public enum BurialMessageField
{
    DepthOfBurial, MaxLength,
}

public enum AcousticMessageField
{
    Id, NumberOfRanges, StdDev, Rms, MaxLength
}

public enum MessageMessageField
{
    Purpose, Message, MaxLength,
}

public enum TowMessageField
{
    Tension, MaxLength
}

public enum PositionMessageField
{
    /// <summary>
    /// MaxLength here is 6, one past Status at 5.
    /// </summary>
    Latitude, Longitude, Height, StdDev, Source, Status, MaxLength,
}

public enum AuxiliaryMessageField
{
    NumberItems, Items, MaxLength,
}
