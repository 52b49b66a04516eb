/*
 * Handles the GNSS receiver MarineSTAR status group. Group29DecodeStrategy recognises the group,
 * and its Decode builds a Group29, which copies each field out of the payload once in its
 * constructor. All fields are single bytes except the frequency, the transfer rate and the two
 * years, which are little-endian integers.
 */
using System;
using System.Buffers.Binary;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models;


internal class Group29DecodeStrategy : DataSentenceStrategy
{
    public const ushort GroupCode = 29;

    private readonly IHaveConfig _parent;
    public Group29DecodeStrategy(IHaveConfig parent, ILogger logger) : base(parent.Id, "29-GNSS-Receiver-MarineSTAR-Status", "29-GNSS-Receiver-MarineSTAR-Status", typeof(TimeDataSentence))
    {
        _parent = parent;
    }

    public override XElement ToXElement(XName name)
    {
        return new XElement(name);
    }

    public override void FromXElement(XElement xElement)
    {
    }

    /// <summary>
    /// Reads the group id at bytes 4 and 5 of the raw frame, so a match can be made before a Packet
    /// is constructed.
    /// </summary>
    public bool ThisIsMe(ReadOnlySpan<byte> data) => BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4)) == GroupCode;

    public bool Decode(TimeSpan systemTime, Packet packet)
    {
        // A packet from any other group returns false before any payload byte is read.
        if (packet.GroupID != GroupCode)
            return false;
        var systemFromPackedTime = TimeController.SystemFromUtc(packet.MessageUtcTime);
        var TimeToUse = _parent.Config.UseMessageTime ? systemFromPackedTime : systemTime;
        var group29 = new Group29(packet);
        return true;
    }
}

public class Group29
{
    internal static readonly int GroupId = 29;


    public Group29(Packet packet)
    {
        // Payload layout: bytes at offsets 0 and 1, then a 32-bit frequency at 2 and a 16-bit rate
        // at 6, then bytes at 8 and 9. Each of the 16-bit years at 10 and 14 is followed by a
        // month byte and a day byte, and single bytes follow from 18 to 26. A payload under 27
        // bytes throws.
        var reader = packet.Payload;

        MessageUtcTime = packet.MessageUtcTime;
        // The enum casts keep byte values that have no matching member as plain numbers instead of
        // failing.
        MarineSTARRTXStatus = (MarineSTARRTXStatus)reader[0];
        SateliteId = reader[1];
        SatelliteFrequency = BinaryPrimitives.ReadUInt32LittleEndian(reader.Slice(2));
        DataTransferRate = BinaryPrimitives.ReadUInt16LittleEndian(reader.Slice(6));
        LibraryActiveFlag = (LibraryActiveFlag)reader[8];
        LibraryEngineMode = (EngineMode)reader[9];
        // Subscription dates stay as separate year, month and day numbers rather than a DateTime,
        // so out-of-range values such as month 0 are stored without throwing.
        SubscriptionStartYear = BinaryPrimitives.ReadUInt16LittleEndian(reader.Slice(10));
        SubscriptionStartMonth = reader[12];
        SubscriptionStartDay = reader[13];
        SubscriptionEndYear = BinaryPrimitives.ReadUInt16LittleEndian(reader.Slice(14));
        SubscriptionEndMonth = reader[16];
        SubscriptionEndDay = reader[17];
        SubscribedEngineMode = (EngineMode)reader[18];
        Reserved1 = reader[19];
        Reserved2 = reader[20];
        RecevierOperationMode = (RecevierOperationMode)reader[21];
        MarineSTAROperationMode = (MarineSTAROperationMode)reader[22];
        Reserved3 = reader[23];
        Reserved4 = reader[24];
        Reserved5 = reader[25];
        SateliteSNR = reader[26];

    }


    public DateTime MessageUtcTime { get; }
    public MarineSTARRTXStatus MarineSTARRTXStatus { get; }
    public byte SateliteId { get; }
    public uint SatelliteFrequency { get; }

    public ushort DataTransferRate { get; }
    public LibraryActiveFlag LibraryActiveFlag { get; }
    public EngineMode LibraryEngineMode { get; }

    public ushort SubscriptionStartYear { get; }
    public byte SubscriptionStartMonth { get; }
    public byte SubscriptionStartDay { get; }
    public ushort SubscriptionEndYear { get; }
    public byte SubscriptionEndMonth { get; }
    public byte SubscriptionEndDay { get; }

    public EngineMode SubscribedEngineMode { get; }

    public byte Reserved1 { get; }
    public byte Reserved2 { get; }

    public RecevierOperationMode RecevierOperationMode { get; }
    public MarineSTAROperationMode MarineSTAROperationMode { get; }

    public byte Reserved3 { get; }
    public byte Reserved4 { get; }
    public byte Reserved5 { get; }
    public byte SateliteSNR { get; }


}
