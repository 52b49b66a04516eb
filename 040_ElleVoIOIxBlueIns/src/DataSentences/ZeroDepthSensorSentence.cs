/*
 * Issues the DEPZER configuration command, which carries no value. QueryMessage builds the request
 * with an appended checksum and CRLF, and SendCommandAsync hands it to the requester's no-reply
 * send.
 */
#region

using System;
using System.Threading.Tasks;
using ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class ZeroDepthSensorSentence : ConfigSentence
	{
		public const string Header = "DEPZER";

		public ZeroDepthSensorSentence(TimeSpan systemTime)
			: base(systemTime)
		{
		}

		public static string QueryMessage()
		{
			string request = string.Format("$PIXSE,CONFIG,{0},,",
				Header);

			request = NmeaSentence.AppendChecksum(request) + "\r\n";

			return request;
		}

		public static async Task SendCommandAsync(IIxBlueRequester requester)
		{
			await requester.SendConfigMessageNoReplyAsync(QueryMessage());
		}

		public static bool ThisIsMe(string text)
		{
			// Uses ==, so a null text returns false instead of throwing.
			return text == Header;
		}
	}
}
