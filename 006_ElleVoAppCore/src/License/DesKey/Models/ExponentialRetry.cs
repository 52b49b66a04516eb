/*
 * Computes jittered exponential backoff delays: the retry count scales a random fraction of
 * DeltaBackoff, MinBackoff is added, and MaxBackoff caps the result.
 */
using System;

namespace ElleVo.AppCore.License.DesKey.Models
{
	public class ExponentialRetry : IRetryPolicy
	{
		public ExponentialRetry(TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
		{
			MinBackoff = minBackoff;
			MaxBackoff = maxBackoff;
			DeltaBackoff = deltaBackoff;
		}

		public TimeSpan MinBackoff { get; set; }
		public TimeSpan MaxBackoff { get; set; }
		public TimeSpan DeltaBackoff { get; set; }

		/// <summary>
		/// Each thread gets its own Random, created on first use, because a ThreadStatic field
		/// initializer would run on only one thread.
		/// </summary>
		[ThreadStatic]
		private static Random r;

		public TimeSpan NextRetryInterval(int currentRetryCount)
		{
			r = r ?? new Random();
			// Jitter is 80–120% of DeltaBackoff. For example, count 2 with a 1000 ms delta and a
			// draw of 1000 gives (4−1)×1000 = 3000, plus a 1000 ms minimum = 4000 ms.
			var diff = (Math.Pow(2, currentRetryCount) - 1) * r.Next((int)(DeltaBackoff.TotalMilliseconds * 0.8), (int)(DeltaBackoff.TotalMilliseconds * 1.2));
			if (diff < 0)
				return MaxBackoff;

			return TimeSpan.FromMilliseconds(Math.Min(MaxBackoff.TotalMilliseconds, MinBackoff.TotalMilliseconds + diff));
		}
	}
}
