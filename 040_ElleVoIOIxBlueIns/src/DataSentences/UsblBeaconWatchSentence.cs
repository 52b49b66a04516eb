/*
 * Reads and selects the USBVIE configuration value, a UsblBeacon identified by its integer value 0
 * to 2. Query and set messages are formatted here with literal text and an appended checksum. The
 * constructor parses the beacon from a split reply, SetAsync sends a selection with the query and
 * compares the reply's beacon, and GetAsync only queries.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class UsblBeaconWatchSentence : ConfigSentence, IEquatable<UsblBeaconWatchSentence>
	{
		public enum MessageFields
		{
			Header,
			SubType,
			ConfigType,
			Index,
			MaxLength
		}

		public const string Header = "USBVIE";

		public UsblBeaconWatchSentence(TimeSpan systemTime, string[] split)
			: base(systemTime)
		{
			if (split == null) throw new ArgumentNullException();
			// At least four elements are required; the beacon number is read from index 3 and must
			// be 0, 1 or 2 before Enum.ToObject, which accepts any integer.
			if (split.Length < (int) MessageFields.MaxLength) throw new ArgumentOutOfRangeException();

			int index = Int32.Parse(split[(int) MessageFields.Index]);
			if (index < 0 || index > 2) throw new ArgumentOutOfRangeException("Beacon index out of range");

			UsblBeacon = (UsblBeacon) Enum.ToObject(typeof (UsblBeacon), index);
		}

		public UsblBeacon UsblBeacon { get; set; }

		public static bool ThisIsMe(string header)
		{
			// Matches by exact ordinal string comparison, so header must not be null.
			return header.Equals(Header);
		}

		public static string QueryMessage()
		{
			string request = string.Format("$PIXSE,CONFIG,USBVIE,,*");
			return request + NmeaSentence.GetChecksum(request) + "\r\n";
		}

		public static string GetMessage(UsblBeacon usblBeacon)
		{
			int bn = (int) usblBeacon;
			// For a beacon with integer value 2, the text before the checksum is
			// $PIXSE,CONFIG,USBVIE,2*.
			string request = string.Format("$PIXSE,CONFIG,USBVIE,{0}*", bn);
			return request + NmeaSentence.GetChecksum(request) + "\r\n";
		}

		public static async Task<UsblBeaconWatchSentence> SetAsync(IIxBlueRequester requester,
			UsblBeacon usbl, double timeout)
		{
			var output = (UsblBeaconWatchSentence)
				await requester.SendConfigMessageAndGetReplyAsync(GetMessage(usbl), QueryMessage(), Header, timeout);

			if (output == null || usbl != output.UsblBeacon)
				throw new InsCommandFailedException(string.Format("Failed to set watch beacon to {0}", usbl));

			return output;
		}

		public static async Task<UsblBeaconWatchSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (UsblBeaconWatchSentence)
				await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(UsblBeaconWatchSentence other)
		{
			if (other == null) return false;
			return other.UsblBeacon == UsblBeacon;
		}
	}
}
