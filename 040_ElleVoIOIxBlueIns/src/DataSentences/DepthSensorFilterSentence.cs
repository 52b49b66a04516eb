/*
 * Wraps the DEPKFM configuration sentence, which holds the filter mode for the depth sensor;
 * FilterSentence parses the filter field. Messages are built from the shared helpers under this
 * header. SetAsync writes a Filter and accepts only a reply that reports the same value, and
 * GetAsync reads the current one.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;


using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class DepthSensorFilterSentence : FilterSentence, IEquatable<DepthSensorFilterSentence>
	{
		public const string Header = "DEPKFM";

		public DepthSensorFilterSentence(TimeSpan systemTime, string[] split)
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

		public static async Task<DepthSensorFilterSentence> SetAsync(IIxBlueRequester requester,
			Filter filter, double timeout)
		{
			var output =
				(DepthSensorFilterSentence)
					await requester.SendConfigMessageAndGetReplyAsync(GetMessage(filter), QueryMessage(), Header, timeout);

			// A reply of another sentence type already fails at the cast above with
			// InvalidCastException; this check covers a missing reply and a reply that reports a
			// different Filter.
			if (output == null || filter != output.Filter)
				throw new InsCommandFailedException("Failed to set depth filter");

			return output;
		}

		public static async Task<DepthSensorFilterSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (DepthSensorFilterSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(DepthSensorFilterSentence other)
		{
			if (other == null) return false;
			return other.Filter == Filter;
		}
	}
}
