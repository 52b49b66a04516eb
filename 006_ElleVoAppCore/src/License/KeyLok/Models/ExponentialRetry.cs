using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
	/// <summary>
	/// The DesKey backoff (Min + (2^n - 1) * jitter, capped at Max) offered as this namespace's
	/// IRetryPolicy, for the KeyLok polling.
	/// </summary>
	internal class ExponentialRetry : DesKey.Models.ExponentialRetry, IRetryPolicy
	{
		public ExponentialRetry(TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
			: base(minBackoff, maxBackoff, deltaBackoff)
		{
		}
	}
}
