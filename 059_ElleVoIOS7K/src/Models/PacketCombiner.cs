/*
 * Rebuilds S7K records that arrive split across several UDP packets, each starting with a 36-byte
 * network frame header. Each packet's header is parsed. A single-packet record is returned at
 * once. Packets of a multi-packet record are buffered until the header's TotalPackets count is
 * reached, and then their payloads are joined in arrival order. A packet with a different
 * TransmissionId drops any partial set, and the state lives in the instance, so one combiner
 * serves one sequential stream.
 */
using System;
using System.Collections.Generic;
using ElleVo.Gms.Core.Protocols.S7K;

namespace ElleVo.IO.S7K.Models;

internal class PacketCombiner
{
    private readonly List<ArraySegment<byte>> segments;
    private int _transmissionId;
    private uint expectedTransmissions;
    private uint accumulatedTransmissions;
    /// <summary>
    /// Header length removed from the front of every packet before its payload is used.
    /// </summary>
    private int networkFrameSize = 36;

    public PacketCombiner()
    {
        segments = new List<ArraySegment<byte>>();
    }

    public ReadOnlySpan<byte> AddBytesAndGetDataFrame(ArraySegment<byte> data)
    {
        if (data.Count < networkFrameSize)
            throw new ArgumentException("Packet is shorter than the network frame header.", nameof(data));
        var networkFrame = new NETWORK_FRAME((ReadOnlySpan<byte>)data);
        var dataSpan = (ReadOnlySpan<byte>)data;
        // A single-packet record returns a slice of the caller's array, not a copy, and leaves any
        // buffered set untouched.
        if (networkFrame.TotalPackets == 1)
            return dataSpan.Slice(networkFrameSize);
        // A new transmission id while a set is in progress throws away the incomplete set without
        // reporting it.
        if (expectedTransmissions != 0U && networkFrame.TransmissionId != _transmissionId)
        {
            segments.Clear();
            expectedTransmissions = 0U;
            accumulatedTransmissions = 0U;
        }
        if (expectedTransmissions == 0U)
        {
            accumulatedTransmissions = 0U;
            expectedTransmissions = networkFrame.TotalPackets;
            _transmissionId = networkFrame.TransmissionId;
        }
        // Holds the segment, not a copy, so the caller's array must stay unchanged until the set
        // completes.
        segments.Add(data);
        ++accumulatedTransmissions;
        // Packets are counted, not matched by sequence, so a duplicate counts too. With
        // TotalPackets 3, the first two calls return empty and the third returns the joined
        // payload.
        if (accumulatedTransmissions >= expectedTransmissions)
            return GetConsolidated();
        return ReadOnlySpan<byte>.Empty;
    }

    /// <summary>
    /// Makes two passes. Packets of 1036 and 536 bytes give 1000 + 500 = 1500 bytes, then each
    /// payload is copied after the previous one. The reset afterwards lets the next packet start a
    /// new set.
    /// </summary>
    private ReadOnlySpan<byte> GetConsolidated()
    {
        int length = 0;
        foreach (var arraySegment in segments)
        {
            var payloadLength = arraySegment.Count - networkFrameSize;
            length += payloadLength;
        }

        var consolidated = new byte[length];
        int start = 0;
        foreach (var segment in segments)
        {
            var segmentSpan = (ReadOnlySpan<byte>)segment;
            var src = segmentSpan.Slice(networkFrameSize);
            src.CopyTo(consolidated.AsSpan(start));
            start += segment.Count - networkFrameSize;
        }

        segments.Clear();
        expectedTransmissions = 0U;
        accumulatedTransmissions = 0U;
        return new ReadOnlySpan<byte>(consolidated);
    }
}
