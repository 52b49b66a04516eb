/*
 * Wraps the GP2KFM configuration sentence, which holds the filter mode for GPS2; FilterSentence
 * parses the filter field. SetAsync sends a Filter and throws InsCommandFailedException unless a
 * reply arrives that reports the same value. GetAsync returns whatever the requester yields, so a
 * null reply reaches the caller as null.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;


using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class Gps2FilterSentence : FilterSentence, IEquatable<Gps2FilterSentence>
	{
		public const string Header = "GP2KFM";

		public Gps2FilterSentence(TimeSpan systemTime, string[] split)
			: base(systemTime, split)
		{
		}

		public static bool ThisIsMe(string header)
		{
			return ThisIsMe(Header, header);
		}

		public static string QueryMessage()
		{
			return QueryMessage(Header);
		}

		public static string GetMessage(Filter filter)
		{
			return GetMessage(Header, filter);
		}

		public static async Task<Gps2FilterSentence> SetAsync(IIxBlueRequester requester,
			Filter config, double timeout)
		{
			var output =
				(Gps2FilterSentence)
					await requester.SendConfigMessageAndGetReplyAsync(GetMessage(config), QueryMessage(), Header, timeout);

			if (output == null || config != output.Filter)
				throw new InsCommandFailedException("Failed to set GPS2 Filter");

			return output;
		}

		public static async Task<Gps2FilterSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (Gps2FilterSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		/// <summary>
		/// Only Filter is compared; the systemTime passed to the constructor plays no part.
		/// </summary>
		public bool Equals(Gps2FilterSentence other)
		{
			if (other == null) return false;
			return other.Filter == Filter;
		}
	}
}
