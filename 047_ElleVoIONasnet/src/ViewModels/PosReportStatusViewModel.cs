/*
 * Mirrors the latest sentence of one POS report into bindable properties for display. The
 * constructor sets invalid defaults and copies the report once. After that, the owning status view
 * calls Update periodically with the same report. Each setter raises a change only when the value
 * differs, and Update also compares values before assigning them.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.IO.Nasnet.DataSentences;
using ElleVo.IO.Nasnet.Models;
using System;

namespace ElleVo.IO.Nasnet.ViewModels
{
	internal class PosReportStatusViewModel : Screen
	{
		public PosReportStatusViewModel(PosReceiveReport report)
		{
			ObjectId = report.Descriptor;

			Depth = Length.Invalid;
			InputPosition = Geographic2D.Invalid;
			WorkingPosition = Geographic2D.Invalid;
			WorkingProjected2D = Projected2D.Invalid;

			Update(report);
		}

		public string ObjectId { get; }

		private DateTime _utcTime;
		public DateTime UtcTime
		{
			get => _utcTime;
			set
			{
				if (value.Equals(_utcTime))
					return;
				_utcTime = value;
				NotifyOfPropertyChange(() => UtcTime);
				// Age depends on UtcTime, so both notifications are raised together.
				NotifyOfPropertyChange(() => Age);
			}
		}

		/// <summary>
		/// Recomputed from the current clock on every read. Update raises it on each call so the
		/// displayed age keeps advancing.
		/// </summary>
		public TimeSpan Age => TimeController.UtcNow - UtcTime;

		private double _rms;
		public double Rms
		{
			get => _rms;
			set
			{
				if (value.Equals(_rms))
					return;
				_rms = value;
				NotifyOfPropertyChange(() => Rms);
			}
		}

		private int _numberOfStations;
		public int NumberOfStations
		{
			get => _numberOfStations;
			set
			{
				if (value == _numberOfStations)
					return;
				_numberOfStations = value;
				NotifyOfPropertyChange(() => NumberOfStations);
			}
		}

		private int _gsup;
		public int Gsup
		{
			get => _gsup;
			set
			{
				if (value == _gsup)
					return;
				_gsup = value;
				NotifyOfPropertyChange(() => Gsup);
			}
		}

		private Length depth;
		public Length Depth
		{
			get => depth;
			set
			{
				if (value == depth)
					return;
				depth = value;
				NotifyOfPropertyChange(() => Depth);
			}
		}

		private Geographic2D _inputPosition;
		public Geographic2D InputPosition
		{
			get => _inputPosition;
			set
			{
				if (Equals(value, _inputPosition))
					return;
				_inputPosition = value;
				NotifyOfPropertyChange(() => InputPosition);
			}
		}

		private Geographic2D _workingPosition;
		public Geographic2D WorkingPosition
		{
			get => _workingPosition;
			set
			{
				if (Equals(value, _workingPosition))
					return;
				_workingPosition = value;
				NotifyOfPropertyChange(() => WorkingPosition);
			}
		}

		private Projected2D _workingProjected2D;
		public Projected2D WorkingProjected2D
		{
			get => _workingProjected2D;
			set
			{
				if (Equals(value, _workingProjected2D))
					return;
				_workingProjected2D = value;
				NotifyOfPropertyChange(() => WorkingProjected2D);
			}
		}

		public void Update(PosReceiveReport report)
		{
			// A view is bound to one descriptor for its whole lifetime, and passing a report with
			// a different descriptor throws.
			if (report.Descriptor != ObjectId)
				throw new ArgumentException("Report does not match view model");

			var sentence = report.LatestSentence;
			// Without a sentence, the readings reset to invalid or zero. UtcTime keeps its last
			// value, so Age keeps growing.
			if (sentence == null)
			{
				InputPosition = Geographic2D.Invalid;
				WorkingPosition = Geographic2D.Invalid;
				WorkingProjected2D = Projected2D.Invalid;
				Depth = Length.Invalid;
				Gsup = 0;
				NumberOfStations = 0;
				Rms = 0;
			}
			else
			{
				if (UtcTime != sentence.UtcTime)
					UtcTime = sentence.UtcTime;

				// The working position and its projection are recomputed only when the input
				// position changes. This path expects WorkingGeographic2D to hold a value, because
				// reading Value on an empty nullable throws.
				if (InputPosition != sentence.InputGeographic2D)
				{
					InputPosition = sentence.InputGeographic2D;
					WorkingPosition = sentence.WorkingGeographic2D.Value;
					WorkingProjected2D = WorkingPosition.ToProjected2D();
				}

				if (!Depth.Equals(sentence.Depth))
					Depth = sentence.Depth;

				if (Gsup != sentence.Gsup)
					Gsup = sentence.Gsup;

				if (NumberOfStations != sentence.NumberOfStations)
					NumberOfStations = sentence.NumberOfStations;

				// Changes of 1e-6 or less are ignored. For example, with Rms at 0.5, a sentence
				// Rms of 0.5000005 leaves it unchanged, while 0.500002 replaces it.
				if (Math.Abs(Rms - sentence.Rms) > 1e-6)
					Rms = sentence.Rms;
			}

			NotifyOfPropertyChange(() => Age);
		}
	}
}
