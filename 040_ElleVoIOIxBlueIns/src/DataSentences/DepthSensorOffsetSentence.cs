/*
 * Reads and writes the DEPOFS configuration value, a single length in metres. The constructor
 * parses it from the fourth element of a split reply, and GetMessage formats a request rounded to
 * one decimal. SetAsync sends that request together with a query and checks the parsed reply
 * against the same rounding, while GetAsync only queries.
 */
#region

using System;
using System.Globalization;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Units;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class DepthSensorOffsetSentence : ConfigSentence, IEquatable<DepthSensorOffsetSentence>
	{
		/// <summary>
		/// Positions in the split reply; MaxLength equals 4, the smallest number of elements the
		/// constructor accepts.
		/// </summary>
		public enum MessageFields
		{
			Header,
			SubType,
			ConfigType,
			Offset,
			MaxLength
		}

		public const string Header = "DEPOFS";

		public DepthSensorOffsetSentence(TimeSpan systemTime, string[] split)
			: base(systemTime)
		{
			if (split == null) throw new ArgumentNullException("Input string is null");
			// An array of three elements, for example, throws here before the offset at index 3 is
			// read.
			if (split.Length < (int) MessageFields.MaxLength) throw new ArgumentOutOfRangeException();

			// double.Parse uses the invariant culture, so the reply's dot decimal is read the same
			// in every locale.
			double offset = double.Parse(split[(int) MessageFields.Offset], CultureInfo.InvariantCulture);
			Offset = Length.FromMetres(offset);
		}

		public Length Offset { get; set; }

		public static bool ThisIsMe(string header)
		{
			return ThisIsMe(Header, header);
		}

		public static string QueryMessage()
		{
			return QueryMessage(Header);
		}

		public static string GetMessage(Length state)
		{
			// For 2.46 m the rounded value is 2.5, so the text before the checksum is
			// $PIXSE,CONFIG,DEPOFS,2.5; the invariant culture keeps the dot as decimal separator.
			var requestCommand = string.Format(CultureInfo.InvariantCulture, "$PIXSE,CONFIG,{0},{1}",
				Header,
				Math.Round(state.Metres, 1));
			requestCommand = requestCommand + NmeaSentence.GetChecksum(requestCommand) +
			                 "\r\n";


			return requestCommand;
		}

		/// <summary>
		/// Compares the requested length with the reply; since the message rounds to one decimal, the
		/// request is rounded the same way before comparing.
		/// </summary>
		public static async Task<DepthSensorOffsetSentence> SetAsync(
			IIxBlueRequester requester, Length config, double timeout)
		{
			var output =
				(DepthSensorOffsetSentence)
					await requester.SendConfigMessageAndGetReplyAsync(GetMessage(config), QueryMessage(), Header, timeout);

			if (output == null || Length.FromMetres(Math.Round(config.Metres, 1)) != output.Offset)
				throw new InsCommandFailedException("Failed to set DepthSensorOffset");

			return output;
		}

		public static async Task<DepthSensorOffsetSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (DepthSensorOffsetSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(DepthSensorOffsetSentence other)
		{
			if (other == null) return false;
			return other.Offset == Offset;
		}
	}
}
