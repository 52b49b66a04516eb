namespace ElleVo.TimeSync.Models.SntpServer;

/// <summary>
/// An NTP/SNTP packet (RFC 5905 and RFC 4330): the 48-byte header, big-endian, without extension
/// fields or authenticator. The server answers client requests with it and broadcasts it.
/// </summary>
public class NtpMessage
{
    public const int Length = 48;
    private const byte Version = 4;
    private const byte SyncedStratum = 1;
    private const byte UnsyncedStratum = 16;
    private const sbyte ClockPrecision = -20; // about a microsecond, 2^-20 s

    /// <summary>
    /// Reference id of a primary server that is fed by the program's own time sync.
    /// </summary>
    private static readonly uint LocalReferenceId = ((uint)'L' << 24) | ((uint)'O' << 16) | ((uint)'C' << 8) | 'L';

    public LeapIndicator LeapIndicator { get; set; }
    public byte VersionNumber { get; set; }
    public NtpMode Mode { get; set; }
    public byte Stratum { get; set; }
    public sbyte PollInterval { get; set; }
    public sbyte Precision { get; set; }
    public uint RootDelay { get; set; }
    public uint RootDispersion { get; set; }
    public uint ReferenceId { get; set; }
    public TimeStamp ReferenceTimestamp { get; set; }
    public TimeStamp OriginateTimestamp { get; set; }
    public TimeStamp ReceiveTimestamp { get; set; }
    public TimeStamp TransmitTimestamp { get; set; }

    /// <summary>
    /// Reads the header; fewer than 48 bytes is a failure.
    /// </summary>
    public static Result<NtpMessage> ParseFromBytes(byte[] bytes)
    {
        if (bytes == null || bytes.Length < Length)
            return Result.Fail<NtpMessage>($"NTP message must be at least {Length} bytes");

        return Result.Ok(new NtpMessage
        {
            LeapIndicator = (LeapIndicator)(bytes[0] >> 6),
            VersionNumber = (byte)((bytes[0] >> 3) & 0x07),
            Mode = (NtpMode)(bytes[0] & 0x07),
            Stratum = bytes[1],
            PollInterval = (sbyte)bytes[2],
            Precision = (sbyte)bytes[3],
            RootDelay = Converter.ToUInt32(bytes, 4),
            RootDispersion = Converter.ToUInt32(bytes, 8),
            ReferenceId = Converter.ToUInt32(bytes, 12),
            ReferenceTimestamp = ReadTimeStamp(bytes, 16),
            OriginateTimestamp = ReadTimeStamp(bytes, 24),
            ReceiveTimestamp = ReadTimeStamp(bytes, 32),
            TransmitTimestamp = ReadTimeStamp(bytes, 40),
        });
    }

    /// <summary>
    /// The server's answer to a request: mode 4 (2 to a symmetric active peer), the request's
    /// version and poll, its transmit time echoed as originate time, and the given receive and
    /// transmit times. A server whose time was never synced (reference time MinValue) says so
    /// through the leap indicator and stratum 16.
    /// </summary>
    public static Result<NtpMessage> GenerateReplyFrom(NtpMessage request, DateTime receiveTime, DateTime transmitTime, DateTime referenceTime)
    {
        if (request == null)
            return Result.Fail<NtpMessage>("No request to reply to");
        if (request.Mode != NtpMode.Client && request.Mode != NtpMode.SymmetricActive)
            return Result.Fail<NtpMessage>($"NTP mode {request.Mode} does not ask for a reply");

        var reply = CreateFromServer(transmitTime, referenceTime);
        reply.Mode = request.Mode == NtpMode.SymmetricActive ? NtpMode.SymmetricPassive : NtpMode.Server;
        reply.VersionNumber = request.VersionNumber is >= 1 and <= Version ? request.VersionNumber : Version;
        reply.PollInterval = request.PollInterval;
        reply.OriginateTimestamp = request.TransmitTimestamp;
        reply.ReceiveTimestamp = TimeStamp.FromDateTime(receiveTime);
        return Result.Ok(reply);
    }

    /// <summary>
    /// An unsolicited broadcast (mode 5) with the poll exponent of the broadcast interval.
    /// </summary>
    public static Result<NtpMessage> GenerateBroadcast(DateTime transmitTime, DateTime referenceTime, byte pollIntervalExp)
    {
        var message = CreateFromServer(transmitTime, referenceTime);
        message.Mode = NtpMode.Broadcast;
        message.VersionNumber = Version;
        message.PollInterval = (sbyte)pollIntervalExp;
        return Result.Ok(message);
    }

    private static NtpMessage CreateFromServer(DateTime transmitTime, DateTime referenceTime)
    {
        bool synced = referenceTime != DateTime.MinValue;
        return new NtpMessage
        {
            LeapIndicator = synced ? LeapIndicator.NoWarning : LeapIndicator.NotSyncrhonizied,
            Stratum = synced ? SyncedStratum : UnsyncedStratum,
            Precision = ClockPrecision,
            ReferenceId = synced ? LocalReferenceId : 0,
            ReferenceTimestamp = TimeStamp.FromDateTime(referenceTime),
            TransmitTimestamp = TimeStamp.FromDateTime(transmitTime),
        };
    }

    public byte[] ToByteArray()
    {
        var bytes = new byte[Length];
        bytes[0] = (byte)((((int)LeapIndicator & 0x03) << 6) | ((VersionNumber & 0x07) << 3) | ((int)Mode & 0x07));
        bytes[1] = Stratum;
        bytes[2] = (byte)PollInterval;
        bytes[3] = (byte)Precision;
        WriteUInt32(bytes, 4, RootDelay);
        WriteUInt32(bytes, 8, RootDispersion);
        WriteUInt32(bytes, 12, ReferenceId);
        Converter.GetBytesFromTimeStamp(ReferenceTimestamp).CopyTo(bytes, 16);
        Converter.GetBytesFromTimeStamp(OriginateTimestamp).CopyTo(bytes, 24);
        Converter.GetBytesFromTimeStamp(ReceiveTimestamp).CopyTo(bytes, 32);
        Converter.GetBytesFromTimeStamp(TransmitTimestamp).CopyTo(bytes, 40);
        return bytes;
    }

    private static TimeStamp ReadTimeStamp(byte[] bytes, int startIndex)
    {
        return new TimeStamp(((ulong)Converter.ToUInt32(bytes, startIndex) << 32) | Converter.ToUInt32(bytes, startIndex + 4));
    }

    private static void WriteUInt32(byte[] bytes, int startIndex, uint value)
    {
        bytes[startIndex] = (byte)(value >> 24);
        bytes[startIndex + 1] = (byte)(value >> 16);
        bytes[startIndex + 2] = (byte)(value >> 8);
        bytes[startIndex + 3] = (byte)value;
    }
}
