namespace ElleVo.TimeSync.Models.SntpServer;

/// <summary>
/// NTP timestamp (RFC 5905): seconds since 1900-01-01 00:00 UTC in the upper 32 bits and the
/// fraction of a second in the lower 32 bits. Zero stands for "no time".
/// </summary>
public readonly struct TimeStamp
{
    private static readonly DateTime Epoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private const double FractionPerSecond = 4294967296.0; // 2^32

    private readonly ulong value;

    public TimeStamp(ulong value)
    {
        this.value = value;
    }

    public uint Seconds => (uint)(value >> 32);

    public uint Fraction => (uint)value;

    public bool IsZero => value == 0;

    /// <summary>
    /// A UTC time as an NTP timestamp; DateTime.MinValue (never set) gives zero.
    /// </summary>
    public static TimeStamp FromDateTime(DateTime utc)
    {
        if (utc == DateTime.MinValue) return new TimeStamp(0);

        var ticks = utc.ToUniversalTime().Ticks - Epoch.Ticks;
        var seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
        var fraction = (ulong)((ticks % TimeSpan.TicksPerSecond) * FractionPerSecond / TimeSpan.TicksPerSecond);
        return new TimeStamp((seconds << 32) | (fraction & 0xFFFFFFFFul));
    }

    public DateTime ToDateTime()
    {
        var ticks = Seconds * TimeSpan.TicksPerSecond + (long)(Fraction * (double)TimeSpan.TicksPerSecond / FractionPerSecond);
        return new DateTime(Epoch.Ticks + ticks, DateTimeKind.Utc);
    }

    public static explicit operator ulong(TimeStamp timeStamp) => timeStamp.value;

    public static explicit operator TimeStamp(ulong value) => new TimeStamp(value);

    public override string ToString() => ToDateTime().ToString("O");
}
