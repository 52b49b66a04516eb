/*
 * Wraps the GPSKFM configuration sentence, which holds the filter mode for GPS; FilterSentence
 * parses the filter field. SetAsync sends the new Filter alongside a query and throws
 * InsCommandFailedException on a null reply or a different Filter. GetAsync queries the current
 * value and returns the requester's reply cast to this type.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;


using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class GpsFilterSentence : FilterSentence, IEquatable<GpsFilterSentence>
	{
		public const string Header = "GPSKFM";

		public GpsFilterSentence(TimeSpan systemTime, string[] split)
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

		public static async Task<GpsFilterSentence> SetAsync(IIxBlueRequester requester,
			Filter config, double timeout)
		{
			var output =
				(GpsFilterSentence)
					await requester.SendConfigMessageAndGetReplyAsync(GetMessage(config), QueryMessage(), Header, timeout);

			// A reply of the right type that reports another Filter also fails, so the caller
			// never receives a mismatched setting.
			if (output == null || config != output.Filter)
				throw new InsCommandFailedException("Failed to set GPS Filter");

			return output;
		}

		public static async Task<GpsFilterSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (GpsFilterSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(GpsFilterSentence other)
		{
			if (other == null) return false;
			return other.Filter == Filter;
		}
	}
}
