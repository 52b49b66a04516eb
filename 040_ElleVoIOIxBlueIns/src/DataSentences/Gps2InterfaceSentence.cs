/*
 * Wraps the GP2INT configuration sentence, which holds the Port assigned to GPS2;
 * PortInterfaceSentence parses the port field. QueryMessage and GetMessage bind the shared
 * builders to this header. SetAsync sends the new port with a query and accepts the result only
 * when it is non-null and its Port matches, while GetAsync reads without checking.
 */
#region

using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class Gps2InterfaceSentence : PortInterfaceSentence, IEquatable<Gps2InterfaceSentence>
	{
		public const string Header = "GP2INT";

		public Gps2InterfaceSentence(TimeSpan systemTime, string[] split)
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

		public static async Task<Gps2InterfaceSentence> SetAsync(IIxBlueRequester requester,
			Port port, double timeout)
		{
			var output = (Gps2InterfaceSentence)
				await requester.SendConfigMessageAndGetReplyAsync(GetMessage(port), QueryMessage(), Header, timeout);

			if (output == null || port != output.Port)
				throw new InsCommandFailedException("Failed to set GPS2 port");

			return output;
		}

		public static async Task<Gps2InterfaceSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			// If the requester returns a reply of another sentence type, the cast throws
			// InvalidCastException.
			return (Gps2InterfaceSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(Gps2InterfaceSentence other)
		{
			if (other == null) return false;
			return other.Port == Port;
		}
	}
}
