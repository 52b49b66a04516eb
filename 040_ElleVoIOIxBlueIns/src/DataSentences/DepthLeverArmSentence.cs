/*
 * Wraps the DEPLV_ configuration sentence, which carries a three-axis offset for depth, with
 * parsing and message formatting shared through LeverArmSentence. GetMessage and QueryMessage bind
 * those shared builders to this header. SetAsync sends a new offset and checks the echoed value,
 * and GetAsync reads the stored one.
 */
#region

using System;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.IO.IxBlueIns.Models;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class DepthLeverArmSentence : LeverArmSentence, IEquatable<DepthLeverArmSentence>
	{
		/// <summary>
		/// Unlike the sibling sentences here, the header is a private static readonly field, so
		/// other code cannot read it as DepthLeverArmSentence.Header.
		/// </summary>
		private static readonly string Header = "DEPLV_";

		public DepthLeverArmSentence(TimeSpan systemTime, string[] split)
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

		public static string GetMessage(Engineering3D offset)
		{
			return GetMessage(Header, offset);
		}

		/// <summary>
		/// Succeeds only when the unit's reply reports the offset that was sent, to its two decimals.
		/// </summary>
		public static async Task<DepthLeverArmSentence> SetAsync(IIxBlueRequester requester,
			Engineering3D offset, double timeout)
		{
			var output = (DepthLeverArmSentence)
				await requester.SendConfigMessageAndGetReplyAsync(GetMessage(offset), QueryMessage(), Header, timeout);

			// The offset is compared within the two-decimal rounding of the message sent.
			if (output == null || !MatchesReadBack(offset, output.Offset))
				throw new InsCommandFailedException("Failed to set main lever arms");

			return output;
		}

		public static async Task<DepthLeverArmSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (DepthLeverArmSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(DepthLeverArmSentence other)
		{
			if (other == null) return false;
			// Only Offset takes part in equality; the systemTime given to the constructor is not
			// compared.
			return other.Offset == Offset;
		}
	}
}
