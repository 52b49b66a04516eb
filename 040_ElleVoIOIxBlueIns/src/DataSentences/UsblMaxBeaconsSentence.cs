/*
 * Reads the USBNBB configuration value, an integer count parsed from a split reply and accepted
 * only from 0 to 3. Only a query is provided: QueryMessage builds the fixed request, and GetAsync
 * sends it and casts the reply. There is no SetAsync or GetMessage for writing a value.
 */
#region

using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class UsblMaxBeaconsSentence : ConfigSentence,
		IEquatable<UsblMaxBeaconsSentence>
	{
		public enum MessageFields
		{
			Header,
			SubType,
			ConfigType,
			Index,
			MaxLength
		}

		public const string Header = "USBNBB";

		public UsblMaxBeaconsSentence(TimeSpan systemTime, string[] split)
			: base(systemTime)
		{
			if (split == null) throw new ArgumentNullException();
			// Four elements are required; the count is read from index 3.
			if (split.Length < (int) MessageFields.MaxLength) throw new ArgumentOutOfRangeException();

			int index = Int32.Parse(split[(int) MessageFields.Index]);
			if (index < 0 || index > 3) throw new ArgumentOutOfRangeException();

			MaxBeacons = index;
		}

		public int MaxBeacons { get; set; }

		public static bool ThisIsMe(string header)
		{
			// An ordinal comparison that throws NullReferenceException when header is null.
			return header.Equals(Header);
		}

		public static string QueryMessage()
		{
			string request = string.Format("$PIXSE,CONFIG,USBNBB,,*");
			return request + NmeaSentence.GetChecksum(request) + "\r\n";
		}

		public static async Task<UsblMaxBeaconsSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (UsblMaxBeaconsSentence)
				await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(UsblMaxBeaconsSentence other)
		{
			if (other == null) return false;
			return other.MaxBeacons == MaxBeacons;
		}
	}
}
