/*
 * Reads and writes the USBINT configuration for one UsblBeacon: the Port it uses plus a beacon
 * code string. PortInterfaceSentence parses the port, and this constructor adds the code from
 * index 4 and the beacon number from index 5. Messages are built per beacon. SetAsync sends port,
 * code and beacon and checks the reply's port and beacon, and GetAsync queries one beacon.
 */
#region

using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class UsblInterfaceSentence : PortInterfaceSentence,
		IEquatable<UsblInterfaceSentence>
	{
		public const string Header = "USBINT";
		/// <summary>
		/// Field positions in the split reply; six elements are needed to reach index 5.
		/// </summary>
		private const int CodeIndex = 4;
		private const int BeaconIndex = 5;
		private const int MaxLength = 6;

		public UsblInterfaceSentence(TimeSpan systemTime, string[] split)
			: base(systemTime, split)
		{
			int index = Int32.Parse(split[BeaconIndex]);
			if (index < 0 || index > 2) throw new ArgumentOutOfRangeException("Beacon index out of range");
			if (split.Length < MaxLength) throw new ArgumentOutOfRangeException();

			Code = split[CodeIndex];
			UsblBeacon = (UsblBeacon) Enum.ToObject(typeof (UsblBeacon), index);
		}

		public string Code { get; set; }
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

		public static string GetMessage(UsblBeacon usbl, Port port, string code)
		{
			// Port 1, code A1 and beacon 0 give $PIXSE,CONFIG,USBINT,1,A1,0* before the checksum;
			// the code is inserted exactly as given.
			string request = string.Format("$PIXSE,CONFIG,{0},{1},{2},{3}*",
				Header, (int) port, code, (int) usbl);

			return request + NmeaSentence.GetChecksum(request) + "\r\n";
		}

		public static async Task<UsblInterfaceSentence> SetAsync(IIxBlueRequester requester,
			UsblBeacon usbl, string beaconCode, Port port, double timeout)
		{
			var output = (UsblInterfaceSentence)
				await requester.SendConfigMessageAndGetReplyAsync(GetMessage(usbl, port, beaconCode), QueryMessage(usbl),
					Header, timeout);

			if (output == null || port != output.Port || usbl != output.UsblBeacon)
				throw new InsCommandFailedException(string.Format("Failed to set beacon {0} port", usbl));

			return output;
		}

		public static async Task<UsblInterfaceSentence> GetAsync(IIxBlueRequester requester,
			UsblBeacon usbl, double timeout)
		{
			return (UsblInterfaceSentence)
				await requester.RequestStateAndGetReplyAsync(QueryMessage(usbl), Header, timeout);
		}

		public bool Equals(UsblInterfaceSentence other)
		{
			if (other == null) return false;
			// Unlike the check in SetAsync, equality also compares Code, as an ordinal string
			// comparison.
			return other.Port == Port && other.Code == Code && other.UsblBeacon == UsblBeacon;
		}
	}
}
