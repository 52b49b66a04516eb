/*
 * Reads and writes the USBKFM configuration value, a Filter held per UsblBeacon, so every message
 * names a beacon. FilterSentence parses the filter, and this constructor adds the beacon number
 * from index 4. QueryMessage and GetMessage take the beacon as an argument. SetAsync checks both
 * the filter and the beacon in the reply, and GetAsync queries one beacon.
 */
using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;


using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class UsblFilterSentence : FilterSentence, IEquatable<UsblFilterSentence>
	{
		public const string Header = "USBKFM";
		private const int BeaconIndex = 4;

		public UsblFilterSentence(TimeSpan systemTime, string[] split)
			: base(systemTime, split)
		{
			// Only beacon numbers 0, 1 and 2 are mapped onto UsblBeacon; any other number throws
			// ArgumentOutOfRangeException.
			int index = Int32.Parse(split[BeaconIndex]);
			if (index < 0 || index > 2) throw new ArgumentOutOfRangeException("Beacon index out of range");
			UsblBeacon = (UsblBeacon) Enum.ToObject(typeof (UsblBeacon), index);
		}

		public UsblBeacon UsblBeacon { get; set; }

		public static bool ThisIsMe(string header)
		{
			return ThisIsMe(Header, header);
		}

		public static string QueryMessage(UsblBeacon usbl)
		{
			var bn = (int) usbl;
			string request = string.Format("$PIXSE,CONFIG,{0},,{1}*",
				Header,
				bn);
			return request + NmeaSentence.GetChecksum(request) + "\r\n";
		}

		public static string GetMessage(UsblBeacon usbl, Filter usblFilter)
		{
			var bn = (int) usbl;
			// The filter value comes before the beacon number, so filter 1 for beacon 2 gives
			// $PIXSE,CONFIG,USBKFM,1,2* before the checksum.
			string request = string.Format("$PIXSE,CONFIG,USBKFM,{0},{1}*",
				(int) usblFilter, bn);
			return request + NmeaSentence.GetChecksum(request) + "\r\n";
		}

		public static async Task<UsblFilterSentence> SetAsync(IIxBlueRequester requester,
			UsblBeacon usbl, Filter filter, double timeout)
		{
			var output =
				(UsblFilterSentence)
					await requester.SendConfigMessageAndGetReplyAsync(GetMessage(usbl, filter), QueryMessage(usbl), Header,
						timeout);

			// Comparing the beacon as well catches a reply that belongs to a different beacon.
			if (output == null || filter != output.Filter || usbl != output.UsblBeacon)
				throw new InsCommandFailedException(string.Format("Failed to set beacon {0} filter", usbl));

			return output;
		}

		public static async Task<UsblFilterSentence> GetAsync(IIxBlueRequester requester,
			UsblBeacon usbl, double timeout)
		{
			return (UsblFilterSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(usbl), Header, timeout);
		}

		public bool Equals(UsblFilterSentence other)
		{
			if (other == null) return false;
			return other.Filter == Filter && UsblBeacon == other.UsblBeacon;
		}
	}
}
