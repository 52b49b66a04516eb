/*
 * Supplies the three decimation strategies a collector uses to decide which observations to keep,
 * each keyed on the observation's SystemTime. DecimationNone keeps everything, and
 * TimeIntervalTrigger keeps the first observation in each fixed-length time bucket. BookendTrigger
 * does the same, but once Trigger arms it, it also passes the first observation after the trigger
 * time together with the last one it dropped before it. The factory maps a DecimationStrategyType
 * to a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Models
{
		public static class ObservationDecimationStrategyFactory<T>
			where T : Observation

		{
				public static IDecimationStrategy<T> Create(DecimationStrategyType decimationStrategyType, TimeSpan minimumSampleInterval)
				{
						switch (decimationStrategyType)
						{
								case DecimationStrategyType.None:
										return new DecimationNone<T>();
								case DecimationStrategyType.MinInterval:
										return new TimeIntervalTrigger<T>(o => o.SystemTime, minimumSampleInterval);
								case DecimationStrategyType.Bookend:
										return new BookendTrigger<T>(o => o.SystemTime, minimumSampleInterval);
								default:
										throw new ArgumentOutOfRangeException(nameof(decimationStrategyType), decimationStrategyType, null);
						}
				}
		}

	public class DecimationNone<T> : IDecimationStrategy<T>
	{
		public bool AcceptValue(T value, out T previous)
		{
			previous = default;
			return true;
		}

		public IEnumerable<T> NextValue(T value)
		{
			yield return value;
		}

		public void Trigger(TimeSpan systemTime)
		{

		}
	}

	public class TimeIntervalTrigger<T> : IDecimationStrategy<T>
	{
		private readonly Func<T, TimeSpan> _selector;

		private TimeSpan _interval;

		private int _lastInterval;

		public TimeIntervalTrigger(Func<T, TimeSpan> selector, TimeSpan interval)
		{
			_selector = selector;
			_interval = interval;
			_lastInterval = 0;
		}

		public bool AcceptValue(T value, out T previous)
		{
			previous = default;

			var time = _selector.Invoke(value);

			// A zero or negative interval turns decimation off and avoids dividing by zero below.
			if (_interval.Ticks <= 0)
				return true;

			// Buckets by integer division of ticks: with a 1-second interval (10,000,000 ticks),
			// times 2.3 s and 2.9 s both fall in bucket 2, so only the first is kept, while 3.1 s
			// opens bucket 3 and is kept.
			var currentInterval = (int)(time.Ticks / _interval.Ticks);

			if (_lastInterval == currentInterval)
				return false;

			_lastInterval = currentInterval;
			return true;
		}

		public void Trigger(TimeSpan systemTime)
		{

		}
	}

	/// <summary>
	/// Makes it possible to record data before and after a trigger occurs.
	/// Must call the <see cref="Trigger"/> method when the trigger occurs.
	/// Records the first value passed in after the trigger was called, and if there is a value
	/// just before that value that value is put into the output stream
	/// </summary>
	public class BookendTrigger<T> : IDecimationStrategy<T> where T : Observation
	{
		private readonly Func<T, TimeSpan> _selector;

		private TimeSpan _interval;

		private int _lastInterval;

		private TimeSpan? armedTime;

		private T _previous;

		public BookendTrigger(Func<T, TimeSpan> selector, TimeSpan interval)
		{
			_selector = selector;
			_interval = interval;
			_lastInterval = 0;
			armedTime = null;
		}

		public bool AcceptValue(T value, out T previous)
		{
			// Passes only when the selected time is strictly after the armed time; passing clears
			// the arm and hands back the most recently dropped value, which time-accepted values
			// in between do not clear, or null when none was dropped.
			var triplePassThrough = armedTime != null && _selector(value) > armedTime;
			if (triplePassThrough)
			{
				armedTime = null;
				previous = System.Threading.Interlocked.Exchange(ref _previous, default);
				return true;
			}
			else if (ShouldAcceptOnTime(value))
			{
				previous = default;
				return true;
			}
			else
			{
				System.Threading.Interlocked.Exchange(ref _previous, value);
				previous = default;
				return false;
			}
		}

		private bool ShouldAcceptOnTime(T value)
		{
			var time = _selector.Invoke(value);

			if (_interval.Ticks <= 0)
				return true;

			var currentInterval = (int)(time.Ticks / _interval.Ticks);

			if (_lastInterval == currentInterval)
				return false;

			_lastInterval = currentInterval;
			return true;
		}

		public void Trigger(TimeSpan systemTime)
		{
			armedTime = systemTime;
		}
	}
}
