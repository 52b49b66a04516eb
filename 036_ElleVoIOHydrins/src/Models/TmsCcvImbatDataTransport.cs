using ElleVo.IODevice.IO;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.Hydrins.Models
{
	/// <summary>
	/// Frames fixed 24-byte binary messages that start with the two header bytes 0x00 0x90. The
	/// header counts toward the 24 bytes.
	/// </summary>
	public class TmsCcvImbatDataTransport : StreamDataTransport
	{
		const byte HeaderId0 = 0;
		const byte HeaderId1 = 0x90;
		/// <summary>
		/// Total frame length including the two header bytes.
		/// </summary>
		const int MessageLength = 24;

		private readonly List<byte> receiveBuffer = new List<byte>();
		private RawDataReceivedEventArgs eventArgs;

		internal TmsCcvImbatDataTransport(StreamResource streamResource) : base(streamResource)
		{
			if (streamResource == null)
				throw new ArgumentNullException();
		}

		private bool hasSync;
		private MessageDetectionStages detectionState;

		/// <summary>
		/// Called when data is being sent from the data provider
		/// </summary>
		protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
		{
			base.RxByteCount += e.Count;
			
			for (var i = e.Offset; i < e.Offset + e.Count; i++)
			{
				var current = e.Data[i];
				
				if (receiveBuffer.Count == 0)
				{
					// The event args are cloned at a frame's first byte, so the delivered message
					// keeps the arrival metadata of its start rather than its end.
					eventArgs = e.Clone() as RawDataReceivedEventArgs;
				}

				receiveBuffer.Add(current);

				switch (detectionState)
				{
					// Sync is judged only once two bytes are buffered. A single buffered byte
					// leaves hasSync at its previous value.
					case MessageDetectionStages.LookingForSync:
						if (receiveBuffer.Count == 2) // we have enough to check for sync
						{
							if (receiveBuffer[0] == HeaderId0 && receiveBuffer[1] == HeaderId1)
							{
								detectionState = MessageDetectionStages.WaitForEnd;
								hasSync = true;
							}
							else
							{
								hasSync = false;
							}
						}

						if (!hasSync)
						{
							LostSync();
							receiveBuffer.Add(current); //we could have only thrown away the first byte. the other might still be useful
						}

						break;

					// nothing special for checking at the end
					case MessageDetectionStages.WaitForEnd:
						{
							// Exactly 24 bytes completes a frame. It is delivered, counted, and
							// the state returns to hunting for the header.
							if (receiveBuffer.Count == MessageLength)
							{
								if (eventArgs != null)
								{
									eventArgs.WithData(receiveBuffer.ToArray());
									NotifyDataReceived(eventArgs);
								}

								base.RxMessageCount++;
								receiveBuffer.Clear();
								detectionState = MessageDetectionStages.LookingForSync;
							}

							break;
						}
				}

				// Guard that resets the state machine if the buffer ever grows past one frame.
				if (receiveBuffer.Count > MessageLength)
				{
					LostSync();
				}
			}
		}

		enum MessageDetectionStages
		{
			LookingForSync,
			WaitForEnd
		}

		/// <summary>
		/// Reset the buffer, increase the sync loss count, and reset the state machine
		/// </summary>
		void LostSync()
		{
			receiveBuffer.Clear();

			if (hasSync)
			{
				RxOverflowCount++;
			}

			hasSync = false;
			detectionState = MessageDetectionStages.LookingForSync;
		}
	}
}
