/*
 * Decodes GLL sentences and publishes a 2D position through the inherited PublishPosition. The
 * base class's custom-error settings and sigmas are copied onto each parsed message. The published
 * errors come either from the fix quality or from those sigmas. Decode returns whether the
 * position was valid.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
	[Export(typeof(INmeaStrategy))]
	public class NmeaGllStrategy : NmeaPositionStrategy
	{
		public NmeaGllStrategy(IUniqueName parent) : base(parent, "GLL", typeof(NmeaGll))
		{
		}

		public override bool IsMatch(string[] fields)
		{
			return fields[0].EndsWith("GLL");
		}

		public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
		{
			var nmeaMessage = new NmeaGll(systemTime, split, InputGeographic2DCrs)
			{
				Latency = Latency,
				Data = data,
				UseCustomErrors = UseCustomErrors,
				SigmaLatitude = SigmaLatitude,
				SigmaLongitude = SigmaLongitude
			};
			// With UseSentenceTime, only the message's latency is replaced by the value computed
			// from system time and the sentence's UTC time of day; the strategy's Latency is left
			// unchanged.
			if (UseSentenceTime) {
				nmeaMessage.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, nmeaMessage.UtcTimeOfDay);
			}
			StaleDataMonitor.PetTheDog();

			var decoded = nmeaMessage.Geographic2D.IsValid;

			if (decoded) {
				Length errorLatitude;
				Length errorLongitude;
				// Without custom errors, one value derived from the fix quality serves as both the
				// latitude error and the longitude error.
				if (!UseCustomErrors) {
					errorLatitude = errorLongitude = ErrorFromFixFixQuality(nmeaMessage.FixQuality);
				} else {
					errorLatitude = new Length(SigmaLatitude);
					errorLongitude = new Length(SigmaLongitude);
				}
				PublishPosition(systemTime, nmeaMessage.Geographic2D, errorLatitude, errorLongitude);
			}

			NotifyNewDataSentence(nmeaMessage);

			// False means no position was published, although the sentence was still forwarded.
			return decoded;
		}
	}
}
