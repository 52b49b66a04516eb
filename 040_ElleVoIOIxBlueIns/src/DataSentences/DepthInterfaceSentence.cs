/*
 * Wraps the DEPINT configuration sentence, which holds the Port used for depth;
 * PortInterfaceSentence parses the port field. The static helpers build query and set messages
 * under this header. SetAsync sends a new port and rejects a reply that does not report that port
 * back, and GetAsync reads the current port.
 */
#region

using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class DepthInterfaceSentence : PortInterfaceSentence, IEquatable<DepthInterfaceSentence>
	{
		public const string Header = "DEPINT";

		public DepthInterfaceSentence(TimeSpan systemTime, string[] split)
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

		public static async Task<DepthInterfaceSentence> SetAsync(IIxBlueRequester requester,
			Port port, double timeout)
		{
			var output = (DepthInterfaceSentence)
				await requester.SendConfigMessageAndGetReplyAsync(GetMessage(port), QueryMessage(), Header, timeout);

			if (output == null || port != output.Port)
				throw new InsCommandFailedException("Failed to set depth port");

			return output;
		}

		public static async Task<DepthInterfaceSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			// A null reply reaches the caller as null here; only SetAsync turns it into
			// InsCommandFailedException.
			return (DepthInterfaceSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(DepthInterfaceSentence other)
		{
			if (other == null) return false;
			return other.Port == Port;
		}
	}
}
