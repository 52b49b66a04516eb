/*
 * Splits a received byte stream into whole POS MV group packets. Bytes pass one at a time through
 * a three-state machine: match the "$GRP" header, read the 16-bit byte count at offset 6, then
 * collect bytes until the full length is reached. The buffer, state and expected length live in
 * fields, so a packet split across several receive calls is rebuilt across them. Each finished
 * packet is raised as one event, and the state resets to look for the next header.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ElleVo.IODevice.IO;
using ElleVo.IODevice;
using System.Net.Sockets;
using System.Buffers.Binary;
using ElleVo.Common.Interfaces;
using Microsoft.Win32.SafeHandles;
namespace ElleVo.IO.PosMv.Models
{
    internal class UdpDataTransport : StreamDataTransport
    {
        private enum DetectionState
        {
            LookingForHeader = 0,
            LookingForSize = 1,
            ReadToEnd = 2,
        }

        RawDataReceivedEventArgs eventArgs;

        private const int MaxBufferSize = 131072;

        private List<byte> receiveBuffer = new List<byte>();

        private DetectionState detectionState = 0;
        int expectedMsgLength;
        
        

        internal UdpDataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;

            for(int i = e.Offset;i < e.Offset + e.Count;i++)
            {
                byte thisByte = e.Data[i];


                // The event args are cloned only at a packet's first byte, so the event carries
                // the metadata of the chunk where the packet began.
                if (receiveBuffer.Count == 0)
                {
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                    eventArgs.Sender = this;
                }

                receiveBuffer.Add(thisByte);

                switch (detectionState)
                {
                    case DetectionState.LookingForHeader:
                        if(receiveBuffer.Count < 1)
                            continue;
                        // Any mismatch in the first four bytes discards the buffer, including the
                        // byte just read, and restarts the header search.
                        if (receiveBuffer[0] != '$')
                        {
                            receiveBuffer.Clear();
                            continue;
                        }
                        if(receiveBuffer.Count < 2)
                            continue;
                        if(receiveBuffer[1] != 'G')
                        {
                            receiveBuffer.Clear();
                            continue;
                        }
                        if(receiveBuffer.Count < 3)
                            continue;
                        if(receiveBuffer[2] != 'R')
                        {
                            receiveBuffer.Clear();
                            continue;
                        }
                        if(receiveBuffer.Count < 4)
                            continue;
                        if(receiveBuffer[3] != 'P')
                        {
                            receiveBuffer.Clear();
                            continue;
                        }
                        detectionState = DetectionState.LookingForSize;
                        break;
                    case DetectionState.LookingForSize:
                        if(receiveBuffer.Count >= 8)
                        {
                            // Bytes 6–7 are read with BitConverter, which follows the host's byte
                            // order.
                            ushort size = BitConverter.ToUInt16(receiveBuffer.ToArray(),6);
                            // The count leaves out the first eight bytes (header, group ID and
                            // count), so a count of 76 means an 84-byte packet.
                            expectedMsgLength = size + 8;
                            detectionState = DetectionState.ReadToEnd;
                        }
                        break;
                    case DetectionState.ReadToEnd:
                        // The packet is raised as soon as its last byte arrives. Any bytes that
                        // follow in this chunk start the next header search.
                        if (receiveBuffer.Count >= expectedMsgLength)
                        {
                            // Full message, do something
                            eventArgs.WithData(receiveBuffer.ToArray());

                            NotifyDataReceived(eventArgs);
                            RxMessageCount++;
                            detectionState = DetectionState.LookingForHeader;
                            receiveBuffer.Clear();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
