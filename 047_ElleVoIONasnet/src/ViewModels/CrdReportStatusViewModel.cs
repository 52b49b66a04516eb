/*
 * Shows the latest CRD readings for one station. The constructor starts a background task that
 * drains the report's channel into a queue of size 100. Update, called from the owning status
 * view, empties that queue on the caller's thread and copies each sentence's value and time into
 * bindable properties. Dispose cancels the background task, and every reading starts invalid until
 * a sentence of its type arrives.
 */
using Caliburn.Micro;
using ElleVo.Common.Collections;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Nasnet.DataSentences;
using ElleVo.IO.Nasnet.Models;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace ElleVo.IO.Nasnet.ViewModels
{
	internal class CrdReportStatusViewModel : Screen, IDisposable
	{
		public CrdReportStatusViewModel(CrdReceiveReport report)
		{
			StationId = report.Descriptor;

			Depth = Length.Invalid;
			Temperature = Temperature.Invalid;
			Heading = Angle.Invalid;
			Pitch = Angle.Invalid;
			Roll = Angle.Invalid;
			Pressure = Pressure.Invalid;

			// This runs before the consumer starts, so the queue is still empty and the call only
			// raises the age notifications.
			Update();

			cts = new CancellationTokenSource();
			Task.Run(() => ConsumeWithWhileAsync(report.CrdSentenceChannel.Reader, cts.Token));
		}

		private CancellationTokenSource cts;

		private readonly FixedSizedConcurrentQueue<NasnetCrdDataSentence> sentenceQueue = new FixedSizedConcurrentQueue<NasnetCrdDataSentence>(100);

		/// <summary>
		/// Any exception is logged and followed by a 100 ms pause. This includes the
		/// OperationCanceledException that ReadAsync throws after Dispose cancels the token. In
		/// that case the loop ends at the cancellation check on the next pass.
		/// </summary>
		private async Task ConsumeWithWhileAsync(ChannelReader<NasnetCrdDataSentence> reader, CancellationToken token)
		{
			while (true)
			{
				try
				{
					if (token.IsCancellationRequested)
						break;

					var sentence = await reader.ReadAsync(token);
					// Null sentences that the report writes to the channel are dropped here.
					if (sentence != null)
						sentenceQueue.Enqueue(sentence);
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Error consuming CRD sentences: " + ex);
					await Task.Delay(100);
				}
			}
		}

		public string StationId { get; }

		public DateTime DepthUtcTime { get; set; }
		/// <summary>
		/// Until a depth sentence arrives, the time is default(DateTime), so the age spans from
		/// DateTime.MinValue to now.
		/// </summary>
		public TimeSpan DepthAge => TimeController.UtcNow - DepthUtcTime;

		private Length _depth;
		public Length Depth
		{
			get => _depth;
			set
			{
				// An unchanged value raises no notification; the other reading properties follow
				// the same rule.
				if (value.Equals(_depth))
					return;
				_depth = value;
				NotifyOfPropertyChange(() => Depth);
			}
		}

		public DateTime TemperatureUtcTime { get; set; }
		public TimeSpan TemperatureAge => TimeController.UtcNow - TemperatureUtcTime;

		private Temperature _temperature;

		public Temperature Temperature
		{
			get => _temperature;
			set
			{
				if (value.Equals(_temperature))
					return;
				_temperature = value;
				NotifyOfPropertyChange(() => Temperature);
			}
		}

		public DateTime HeadingUtcTime { get; set; }
		public TimeSpan HeadingAge => TimeController.UtcNow - HeadingUtcTime;

		private Angle _heading;
		public Angle Heading
		{
			get => _heading;
			set
			{
				if (value.Equals(_heading))
					return;
				_heading = value;
				NotifyOfPropertyChange(() => Heading);
			}
		}

		public DateTime PitchRollUtcTime { get; set; }
		public TimeSpan PitchRollAge => TimeController.UtcNow - PitchRollUtcTime;

		private Angle _pitch;
		public Angle Pitch
		{
			get => _pitch;
			set
			{
				if (value.Equals(_pitch))
					return;
				_pitch = value;
				NotifyOfPropertyChange(() => Pitch);
			}
		}

		private Angle _roll;
		public Angle Roll
		{
			get => _roll;
			set
			{
				if (value.Equals(_roll))
					return;
				_roll = value;
				NotifyOfPropertyChange(() => Roll);
			}
		}

		public DateTime PressureUtcTime { get; set; }
		public TimeSpan PressureAge => TimeController.UtcNow - PressureUtcTime;

		private Pressure _pressure;
		public Pressure Pressure
		{
			get => _pressure;
			set
			{
				if (value.Equals(_pressure))
					return;
				_pressure = value;
				NotifyOfPropertyChange(() => Pressure);
			}
		}

		public void Update()
		{
			// Drains everything queued since the last call. When several sentences of one type are
			// queued, the last one wins, and its UtcTime becomes the reading's time rather than
			// the ActualSystemTime used for the report's observations.
			while (sentenceQueue.TryDequeue(out var sentence))
			{
				switch (sentence?.DataType)
				{
					case CrdDataType.Temperature:
						if (sentence.Temperature == null)
							break;
						Temperature = sentence.Temperature.Value;
						TemperatureUtcTime = sentence.UtcTime;
						break;
					case CrdDataType.PitchRoll:
						// Pitch and roll are taken only as a pair, so a sentence missing either
						// one leaves both unchanged.
						if (sentence.Pitch == null)
							break;
						if (sentence.Roll == null)
							break;
						Pitch = sentence.Pitch.Value;
						Roll = sentence.Roll.Value;
						PitchRollUtcTime = sentence.UtcTime;
						break;
					case CrdDataType.Heading:
						if (sentence.Heading == null)
							break;
						Heading = sentence.Heading.Value;
						HeadingUtcTime = sentence.UtcTime;
						break;
					case CrdDataType.Pressure:
						if (sentence.Pressure == null)
							break;
						Pressure = sentence.Pressure.Value;
						PressureUtcTime = sentence.UtcTime;
						break;
					case CrdDataType.Depth:
						if (sentence.Depth == null)
							break;
						Depth = sentence.Depth.Value;
						DepthUtcTime = sentence.UtcTime;
						break;
					// Only a null sentence gives a null type, and it is skipped. Any DataType
					// outside these five cases throws.
					case null:
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// Ages change with the clock even when no sentence arrived, so they are raised on
			// every call.
			NotifyOfPropertyChange(() => DepthAge);
			NotifyOfPropertyChange(() => TemperatureAge);
			NotifyOfPropertyChange(() => HeadingAge);
			NotifyOfPropertyChange(() => PitchRollAge);
			NotifyOfPropertyChange(() => PressureAge);
		}

		/// <summary>
		/// Cancelling makes the pending ReadAsync throw, which ends the consumer loop on its next
		/// pass.
		/// </summary>
		public void Dispose()
		{
			if (cts != null)
			{
				cts.Cancel();
				cts.Dispose();
			}
		}
	}
}
