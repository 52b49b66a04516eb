/*
 * Splits a raw byte stream into messages with a state machine held in fields, so one message may
 * span several OnDataReceived calls. Bytes collect in receiveBuffer while the code looks for the
 * 'IX' sync pair, a version byte of 2 or 3, and a 16-bit length whose position depends on the
 * version. Once that many bytes are held, the message goes out through NotifyDataReceived. Bad
 * sync, unknown versions and oversize lengths discard the buffer through LostSync.
 */
using System.Collections.Generic;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Hydrins.StdBin
{
    internal class StdBinOutputDataTransport : StreamDataTransport
    {
        /// <summary>
        /// Clone of the event args taken when a byte arrived with the buffer empty; the finished
        /// message is reported with this clone.
        /// </summary>
        private RawDataReceivedEventArgs eventArgs;
        /// <summary>
        /// Upper bound on the declared message length; a larger value is handled as lost sync
        /// instead of being buffered.
        /// </summary>
        private const int MaxBufferSize = 8192;
        private int messageLength;
        private byte detectedVersion;
        private bool hasSync;
        private readonly List<byte> receiveBuffer = new List<byte>(8193);
        private MessageDetectionStages detectionState;

        private enum MessageDetectionStages
        {
            LookingForSync,
            LookingForVersion,
            LookingForByteCount,
            WaitForEnd,
        }

        internal StdBinOutputDataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        /// <summary>
        /// Drops everything buffered and restarts the sync search. RxOverflowCount rises only when
        /// sync had been held, so noise seen during the search itself is not counted.
        /// </summary>
        private void LostSync()
        {
            receiveBuffer.Clear();
            if (hasSync)
            {
                RxOverflowCount++;
            }

            hasSync = false;
            detectionState = MessageDetectionStages.LookingForSync;
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            RxByteCount += e.Count;
            for (int i = e.Offset; i < e.Offset + e.Count; i++)
            {
                byte inputByte = e.Data[i];
                if (receiveBuffer.Count == 0)
                {
                    eventArgs = (RawDataReceivedEventArgs) e.Clone();
                }

                receiveBuffer.Add(inputByte);
                switch (detectionState)
                {
                    case MessageDetectionStages.LookingForSync:
                        if (receiveBuffer.Count == 2)
                        {
                            if (receiveBuffer[0] == 'I' && receiveBuffer[1] == 'X')
                            {
                                detectionState++;
                                hasSync = true;
                            }
                            else
                            {
                                hasSync = false;
                            }
                        }

                        if (hasSync)
                        {
                            break;
                        }

                        // Not synced: clear the buffer and keep only the current byte as the new
                        // first candidate. Example: input A, I, X gives [A], then [A,I] fails and
                        // becomes [I], then [I,X] matches.
                        LostSync();
                        receiveBuffer.Add(inputByte);

                        break;

                    case MessageDetectionStages.LookingForVersion:
                        if (receiveBuffer.Count == 3)
                        {
                            // Byte 2 is the version; any value other than 2 or 3 drops the whole
                            // buffer, including the 'IX' just matched.
                            detectedVersion = receiveBuffer[2];
                            if (detectedVersion == 2 || detectedVersion == 3)
                            {
                                detectionState++;
                            }
                            else
                            {
                                LostSync();
                            }
                        }
                        else
                        {
                            LostSync();
                        }

                        break;

                    case MessageDetectionStages.LookingForByteCount:
                        // Version 2 keeps the length in bytes 11 and 12 and version 3 in bytes 15
                        // and 16, high byte first. Example: 0x01 then 0x2C gives 300.
                        if (detectedVersion == 2 && receiveBuffer.Count == 13)
                        {
                            messageLength = (receiveBuffer[11] << 8) | receiveBuffer[12];
                            if (messageLength > MaxBufferSize)
                            {
                                LostSync();
                            }
                            else
                            {
                                detectionState++;
                            }
                        }

                        if (detectedVersion == 3 && receiveBuffer.Count == 17)
                        {
                            messageLength = (receiveBuffer[15] << 8) | receiveBuffer[16];
                            if (messageLength > MaxBufferSize)
                            {
                                LostSync();
                            }
                            else
                            {
                                detectionState++;
                            }
                        }

                        break;

                    case MessageDetectionStages.WaitForEnd:
                        // messageLength counts every buffered byte, header included, so a length
                        // of 300 emits once 300 bytes are held; a length below the header size
                        // ends the message on the very next byte.
                        if (receiveBuffer.Count >= messageLength)
                        {
                            eventArgs.WithData(receiveBuffer.ToArray());
                            NotifyDataReceived(eventArgs);
                            RxMessageCount++;
                            // hasSync stays true here, so the first byte of the next message is
                            // kept without calling LostSync.
                            receiveBuffer.Clear();
                            detectionState = MessageDetectionStages.LookingForSync;
                        }

                        break;
                }
            }
        }
    }
}
