/*
 * Handles the LBL Kalman filter mode sentence by passing its LBLKFM header to FilterSentence,
 * which parses the filter and formats the query and set strings. SetAsync sends the set string,
 * then the query, and throws InsCommandFailedException unless the reply reports the requested
 * filter. GetAsync only queries.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;


using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	/// <summary>
	/// Kalman filter mode message for the LBL; field parsing lives in the base class.
	/// </summary>
	public class LblFilterSentence : FilterSentence, IEquatable<LblFilterSentence>
	{
		public const string Header = "LBLKFM";

		public LblFilterSentence(TimeSpan systemTime, string[] split)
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

		public static async Task<LblFilterSentence> SetAsync(IIxBlueRequester requester,
			Filter config, double timeout)
		{
			// A null reply passes the cast and fails the check below; a reply of another sentence
			// type throws InvalidCastException.
			var output =
				(LblFilterSentence)
					await requester.SendConfigMessageAndGetReplyAsync(GetMessage(config), QueryMessage(), Header, timeout);

			if (output == null || config != output.Filter)
				throw new InsCommandFailedException("Failed to set LBL Filter");

			return output;
		}

		public static async Task<LblFilterSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (LblFilterSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(LblFilterSentence other)
		{
			if (other == null) return false;
			return other.Filter == Filter;
		}
	}
}
