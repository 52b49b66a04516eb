/*
 * Handles the LBL input port sentence by passing its LBLINT header to PortInterfaceSentence, which
 * parses the port and formats the query and set strings. SetAsync sends the set string, then the
 * query, and accepts the reply only if it reports the requested port, otherwise throwing
 * InsCommandFailedException. GetAsync only queries.
 */
#region

using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	/// <summary>
	/// Input port message for the LBL; port parsing lives in the base class.
	/// </summary>
	public class LblInterfaceSentence : PortInterfaceSentence, IEquatable<LblInterfaceSentence>
	{
		public const string Header = "LBLINT";

		public LblInterfaceSentence(TimeSpan systemTime, string[] split)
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

		public static string GetMessage(Port port)
		{
			return GetMessage(Header, port);
		}

		public static async Task<LblInterfaceSentence> SetAsync(IIxBlueRequester requester,
			Port port, double timeout)
		{
			// A null reply passes the cast and fails the check below; a reply of another sentence
			// type throws InvalidCastException.
			var output = (LblInterfaceSentence)
				await requester.SendConfigMessageAndGetReplyAsync(GetMessage(port), QueryMessage(), Header, timeout);

			if (output == null || port != output.Port)
				throw new InsCommandFailedException("Failed to set LBL port");

			return output;
		}

		public static async Task<LblInterfaceSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (LblInterfaceSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(LblInterfaceSentence other)
		{
			if (other == null) return false;
			return other.Port == Port;
		}
	}
}
