using System;
using System.Buffers.Binary;
using System.IO;

namespace ElleVo.Gms.Core.Protocols.S7K;

/// <summary>
/// The 7k record types that the device treats apart; any other record type keeps its number.
/// </summary>
internal enum PacketType : uint
{
    S7KRT_CONFIGURATION = 7001,
    S7KRT_BATHYMETRY_DATA = 7027,
    S7KRT_NAK = 7502,
}

/// <summary>
/// The 36-byte network frame that starts each UDP packet of a 7k record (little-endian): protocol
/// version, offset, total packets, total records, transmission id, packet size, total size,
/// sequence number, destination device id and enumerator, source enumerator and device id.
/// </summary>
internal readonly struct NETWORK_FRAME
{
    public const int Size = 36;

    public NETWORK_FRAME(ReadOnlySpan<byte> data)
    {
        if (data.Length < Size)
            throw new InvalidDataException("7k network frame shorter than 36 bytes");
        TotalPackets = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(4));
        TransmissionId = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(10));
    }

    public uint TotalPackets { get; }
    public int TransmissionId { get; }
}

/// <summary>
/// The 64-byte data record frame that starts each 7k record (little-endian): protocol version,
/// offset to the record data (from the sync pattern), sync pattern 0x0000FFFF, record size (frame,
/// data, optional data and checksum), optional data offset and id, 7k time, record version, record
/// type, device id, system enumerator and flags (bit 0: checksum valid).
/// </summary>
internal class DataRecordFrame
{
    public const int Size = 64;
    public const uint SyncPattern = 0x0000FFFF;

    public DataRecordFrame(ReadOnlySpan<byte> data)
    {
        if (data.Length < Size)
            throw new InvalidDataException("7k record shorter than its 64-byte frame");
        Offset = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(2));
        if (BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(4)) != SyncPattern)
            throw new InvalidDataException("7k record without its sync pattern");
        RecordSize = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(8));
        OptionalDataOffset = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(12));
        PacketType = (PacketType)BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(32));
        Flags = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(48));
    }

    public ushort Offset { get; }
    public uint RecordSize { get; }
    public uint OptionalDataOffset { get; }
    public PacketType PacketType { get; }
    public ushort Flags { get; }
    public bool HasChecksum => (Flags & 1) != 0;
}

/// <summary>
/// One whole 7k record: its frame and its record data (between the frame and the optional data,
/// or the checksum when there is none).
/// </summary>
internal class S7KRecord
{
    public S7KRecord(DataRecordFrame dataRecordFrame, byte[] payload)
    {
        DataRecordFrame = dataRecordFrame;
        Payload = payload;
    }

    public DataRecordFrame DataRecordFrame { get; }

    public byte[] Payload { get; }
}

/// <summary>
/// Reads a 7k record: the frame, a size that fits the bytes received, the checksum (the 32-bit
/// sum of every byte before it) when the flags say it is valid, and the record data.
/// </summary>
internal static class PacketParser
{
    public static S7KRecord Create(byte[] data)
    {
        var frame = new DataRecordFrame(data);
        if (frame.RecordSize < DataRecordFrame.Size + 4 || frame.RecordSize > data.Length)
            throw new InvalidDataException($"7k record size {frame.RecordSize} does not fit the {data.Length} bytes received");

        var checksumAt = (int)frame.RecordSize - 4;
        if (frame.HasChecksum)
        {
            uint sum = 0;
            for (var i = 0; i < checksumAt; i++)
                sum += data[i];
            if (sum != BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(checksumAt)))
                throw new InvalidDataException("7k record checksum does not match");
        }

        var start = 4 + frame.Offset;
        var end = frame.OptionalDataOffset != 0 ? (int)frame.OptionalDataOffset : checksumAt;
        if (start > end || end > checksumAt)
            throw new InvalidDataException("7k record data offsets do not fit the record");
        return new S7KRecord(frame, data.AsSpan(start, end - start).ToArray());
    }
}

/// <summary>
/// Record 7027 (raw detection data): the record type header gives the sonar id (u64), the ping
/// number (u32), the multi-ping sequence (u16) and the number of detections (u32).
/// </summary>
internal class Bathymetry7027
{
    public Bathymetry7027(S7KRecord record)
    {
        var payload = record.Payload;
        if (payload.Length < 18)
            throw new InvalidDataException("7027 record header too short");
        ping_number = BinaryPrimitives.ReadUInt32LittleEndian(payload.AsSpan(8));
    }

    public ulong ping_number { get; }
}

/// <summary>
/// Record 7502 (remote control NAK): the ticket (u32), the 16-byte tracking number and the error
/// code (u32).
/// </summary>
internal class R7502Nak
{
    public R7502Nak(byte[] payload)
    {
        if (payload.Length < 24)
            throw new InvalidDataException("7502 record too short");
        ErrorCode = BinaryPrimitives.ReadUInt32LittleEndian(payload.AsSpan(20));
    }

    public uint ErrorCode { get; }
}
