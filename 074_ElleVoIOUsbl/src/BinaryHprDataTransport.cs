/*
 * Splits a raw byte stream into binary frames and raises one notification per complete frame. Each
 * byte passes through a three-stage state machine whose partial frame, stage and previous byte are
 * kept in fields, so a frame may span several received chunks.
 */
using ElleVo.IODevice.IO;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;
using System.Timers;

namespace ElleVo.IO.Usbl
{
    public class BinaryHprDataTransport : StreamDataTransport
    {
        public enum CommsType { Serial, Ethernet }

        const byte HeaderId = 0xAA;
        private const int MaxBufferSize = 131072;

        private byte startChar=0x55;
        private byte stopChar = 0xAA;

        private List<byte> receiveBuffer = new List<byte>();
        RawDataReceivedEventArgs eventArgs;

        private MessageDetectionStages detectionState = MessageDetectionStages.LookingForByteCount;
        private byte lastByte = 0x00;
        private int messageLength;

        enum MessageDetectionStages { LookingForStartByte, LookingForByteCount, WaitForEnd }

        internal BinaryHprDataTransport( StreamResource streamResource ) : base( streamResource )
        {
            detectionState = MessageDetectionStages.LookingForStartByte;
        }


        protected override void OnDataReceived( object sender, RawDataReceivedEventArgs e )
        {
            RxByteCount += e.Count;

            for( int i = e.Offset; i < e.Offset + e.Count; i++ )
            {
                byte data = e.Data[ i ];

                // The event arguments of the chunk in which a frame begins are cloned and reused
                // for the whole frame, even if it ends in a later chunk.
                if( receiveBuffer.Count == 0 ) eventArgs = e.Clone() as RawDataReceivedEventArgs;

                receiveBuffer.Add( data );

                switch( detectionState )
                {
                    case MessageDetectionStages.LookingForStartByte:
                        // A frame starts only with 0x55 directly after 0xAA, so the previous
                        // frame's closing byte doubles as its lead-in; any other byte is discarded
                        // and counted as overflow.
                        if( data == startChar && lastByte == stopChar ) detectionState++; // Found end of last message _and_ start of new one
                        else
                        {
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                        }
                        break;
                    case MessageDetectionStages.LookingForByteCount:
                        // With three bytes held, bytes 1 and 2 are read as the length in
                        // BitConverter's platform byte order.
                        if( receiveBuffer.Count == 3 )
                        {
                            detectionState++;
                            messageLength = BinaryConverters.ByteToUInt16( receiveBuffer.ToArray(), 1 );
                        }
                        break;
                    case MessageDetectionStages.WaitForEnd:
                        // The frame ends at length plus 8 bytes (length 10 gives 18) and is passed
                        // on only if that byte is 0xAA.
                        if( receiveBuffer.Count == messageLength + 8 )
                        {
                            if( data == HeaderId )
                            {
                                eventArgs.WithData( receiveBuffer.ToArray() );
                                NotifyDataReceived( eventArgs );
                                RxMessageCount++;
                            }
                            else RxOverflowCount++;

                            receiveBuffer.Clear();
                            detectionState = MessageDetectionStages.LookingForStartByte;
                        }
                        break;
                }
                lastByte = data;
            }
        }
    }

}
