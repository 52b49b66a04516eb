/*
 * Reassembles fixed-length MiniPos3 binary frames from a byte stream whose reads may split a frame
 * or hold several. A small state machine checks the two start bytes and the message ID one byte at
 * a time; once they match, bytes accumulate until the buffer holds MessageLength bytes, and then
 * the end markers and checksum decide whether the frame goes out through NotifyDataReceived.
 * Rejected bytes and frames increment RxOverflowCount, and forwarded frames increment
 * RxMessageCount.
 */
using ElleVo.IODevice.IO;
using System.Collections.Generic;

namespace ElleVo.IO.CdlGyro.Models
{
    public class MiniPos3BinaryDataTransport : StreamDataTransport
    {
        /// <summary>
        /// Stages advance by adding one to the current value, so the declared order must match the
        /// order the header bytes arrive in.
        /// </summary>
        enum MessageDetectionStages
        {
            LookingForStartByte,
            LookingForStartByte2,
            LookingForMessageId,
            WaitForEnd
        }

        const int MaxBufferSize = 131072;

        /// <summary>
        /// 100 bytes per frame: 0xBD 0xDB, message ID 0x01 at index 2, payload, checksum at index
        /// 97, then 0xDB 0xBD at indices 98 and 99.
        /// </summary>
        static int MessageLength = MiniPos3DataSentence.MessageLength;

        List<byte> receiveBuffer = new List<byte>();
        RawDataReceivedEventArgs eventArgs;
        byte firstLengthByte;
        MessageDetectionStages detectionState;

        public MiniPos3BinaryDataTransport(StreamResource streamResource) : base(streamResource)
	    {
	    }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;

            for (int index = e.Offset; index < e.Offset+e.Count; index++)
            {
                byte b = e.Data[index];

                // Start a new packet
                if (receiveBuffer.Count == 0)
                {
                    // The first byte of each candidate frame clones the incoming event arguments,
                    // so a frame spread over several reads is reported with the metadata of the
                    // read it started in.
                    eventArgs = e.Clone() as RawDataReceivedEventArgs;
                }

                // Append to input string
                receiveBuffer.Add(b);

                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForStartByte:
                        // The buffer holds only this byte here, so clearing it discards it and the
                        // search restarts with the next byte.
                        if (b != 0xbd)
                        {
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                        }
                        else
                        {
                            detectionState = (MessageDetectionStages)((int)detectionState + 1);
                        }
                        break;
                    case MessageDetectionStages.LookingForStartByte2:
                        // A mismatch after a valid first marker drops both bytes and returns to
                        // the first stage.
                        if (b != 0xdb)
                        {
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                            detectionState = MessageDetectionStages.LookingForStartByte;
                        }
                        else
                        {
                            detectionState = (MessageDetectionStages)((int)detectionState + 1);
                        }
                        break;
                    case MessageDetectionStages.LookingForMessageId:
                        if (b != 0x1)
                        {
                            receiveBuffer.Clear();
                            RxOverflowCount++;
                            detectionState = MessageDetectionStages.LookingForStartByte;
                        }
                        else
                        {
                            detectionState = (MessageDetectionStages)((int)detectionState + 1);
                        }
                        break;
                    case MessageDetectionStages.WaitForEnd:
                        // Checked on every byte, so this fires exactly when the 100th byte
                        // arrives; the buffer is cleared and the search restarts whatever the
                        // outcome.
                        if (receiveBuffer.Count >= MessageLength)
                        {
                            if ((receiveBuffer[MessageLength - 2] == 0xDB) && (receiveBuffer[MessageLength - 1] == 0xBD))
                            {
                                if (CheckChecksum(receiveBuffer))
                                {
                                    eventArgs.WithData(receiveBuffer.ToArray());
                                    NotifyDataReceived(eventArgs);
                                    RxMessageCount++;
                                }
                                else
                                {
                                    RxOverflowCount++;
                                }
                            }
                            else
                            {
                                RxOverflowCount++;
                            }
                            receiveBuffer.Clear();
                            detectionState = MessageDetectionStages.LookingForStartByte;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// XORs indices 2 through 96 inclusive, the message ID and payload, and compares the result
        /// with the byte at index 97.
        /// </summary>
        static bool CheckChecksum(List<byte> buffer)
        {
            return (buffer[97] == XOrOfArray(buffer, 2, 96));
        }

        /// <summary>
        /// max is inclusive; if it is greater than the buffer's Count, 0 is returned without
        /// reading any byte.
        /// </summary>
        static byte XOrOfArray(List<byte> buffer, int startIndex, int max)
        {
            byte xor = 0;

            if (max > buffer.Count)
            {
                return (0);
            }

            for (int i = startIndex; i <= max; i++)
            {
                xor ^= buffer[i];
            }

            return xor;
        }
    }
}
