namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes the GNSS Receiver Type reported in group 3
/// </summary>
public enum GnssReceiverType : ushort
{
    /// <summary>
    /// A single value, not flags; numbers with no member (the reserved ones) cast to an unnamed
    /// value and display as the number.
    /// </summary>
    NoReceiver = 0,
    TrimbleBD112 = 6,
    TrimbleBD750 = 7,
    TrimbleBD132 = 10,
    TrimbleBD950 = 11,
    TrimbleBD960 = 16,
    TrimbleBD982 = 17,
}
