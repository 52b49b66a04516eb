/*
 * Reads and writes the USBLV_ configuration for one UsblBeacon: an Engineering3D lever arm in
 * metres plus the beacon number. LeverArmSentence parses the offset, and this constructor checks
 * the length and then adds the beacon number from index 6. QueryMessage and GetMessage are built
 * per beacon. SetAsync verifies both offset and beacon in the reply, and GetAsync queries one
 * beacon.
 */
#region

using System;
using System.Globalization;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class UsblLeverArmSentence : LeverArmSentence, IEquatable<UsblLeverArmSentence>
	{
		public const string Header = "USBLV_";
		private const int MaxLength = 7;
		/// <summary>
		/// Index of the beacon number, which follows the three offset values; a reply needs seven
		/// elements to reach it.
		/// </summary>
		private int BeaconIndex = 6;

		public UsblLeverArmSentence(TimeSpan systemTime, string[] split)
			: base(systemTime, split)
		{
			if (split.Length < MaxLength) throw new ArgumentOutOfRangeException();
			int index = Int32.Parse(split[BeaconIndex]);
			if (index < 0 || index > 2) throw new ArgumentOutOfRangeException("Beacon index out of range");
			UsblBeacon = (UsblBeacon) Enum.ToObject(typeof (UsblBeacon), index);
		}

		public UsblBeacon UsblBeacon { get; set; }

		public static bool ThisIsMe(string header)
		{
			return ThisIsMe(Header, header);
		}

		public static string QueryMessage(UsblBeacon usblBeacon)
		{
			int bn = (int) usblBeacon;
			string request = string.Format("$PIXSE,CONFIG,{0},,{1}*",
				Header,
				bn);
			return request + NmeaSentence.GetChecksum(request) + "\r\n";
		}

		public static string GetMessage(UsblBeacon usbl, Engineering3D offset)
		{
			int bn = (int) usbl;
			// Each axis is written with two decimals in the invariant culture, so an offset of
			// (1.234, -0.5, 2) for beacon 1 gives $PIXSE,CONFIG,USBLV_,1.23,-0.50,2.00,1* before
			// the checksum.
			string request = string.Format(CultureInfo.InvariantCulture, "$PIXSE,CONFIG,{0},{1:0.00},{2:0.00},{3:0.00},{4}*",
				Header, offset.X.Metres,
				offset.Y.Metres,
				offset.Z.Metres, bn);
			return request + NmeaSentence.GetChecksum(request) + "\r\n";
		}

		public static async Task<UsblLeverArmSentence> SetAsync(IIxBlueRequester requester,
			UsblBeacon usbl, Engineering3D offset, double timeout)
		{
			var output = (UsblLeverArmSentence)
				await requester.SendConfigMessageAndGetReplyAsync(GetMessage(usbl, offset), QueryMessage(usbl),
					Header, timeout);

			// The offset is compared within the two-decimal rounding of the message sent.
			if (output == null || !MatchesReadBack(offset, output.Offset) || usbl != output.UsblBeacon)
				throw new InsCommandFailedException(string.Format("Failed to set beacon {0} lever arms", usbl));

			return output;
		}

		public static async Task<UsblLeverArmSentence> GetAsync(IIxBlueRequester requester,
			UsblBeacon usbl, double timeout)
		{
			return (UsblLeverArmSentence)
				await requester.RequestStateAndGetReplyAsync(QueryMessage(usbl), Header, timeout);
		}

		public bool Equals(UsblLeverArmSentence other)
		{
			if (other == null) return false;
			// Equality needs both the beacon and the Offset to match.
			return other.UsblBeacon == UsblBeacon && other.Offset == Offset;
		}
	}
}
