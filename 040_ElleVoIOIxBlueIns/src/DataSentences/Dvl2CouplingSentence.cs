/*
 * Reads and writes the LG2CPL configuration value, a CouplingMode sent as its integer value. The
 * constructor parses that integer from a split reply and accepts only 0 or 1, and GetMessage
 * formats the set request with a checksum and line ending. SetAsync sends it and compares the
 * parsed reply's mode, and GetAsync only queries.
 */
#region

using System;
using System.Threading.Tasks;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.IO.IxBlueIns.DataSentences
{
	public class Dvl2CouplingSentence : ConfigSentence, IEquatable<Dvl2CouplingSentence>
	{
		public enum MessageFields
		{
			Header,
			SubType,
			ConfigType,
			Index,
			MaxLength
		}

		public const string Header = "LG2CPL";

		public Dvl2CouplingSentence(TimeSpan systemTime, string[] split) : base(systemTime)
		{
			if (split == null) throw new ArgumentNullException("Input string is null");
			// MaxLength is 4, so the reply must hold at least four elements; the mode sits at
			// index 3.
			if (split.Length < (int) MessageFields.MaxLength) throw new ArgumentOutOfRangeException();

			int index = Int32.Parse(split[(int) MessageFields.Index]);
			// Values other than 0 and 1 are rejected before the conversion, because Enum.ToObject
			// would otherwise produce an undefined CouplingMode without error.
			if (index < 0 || index > 1) throw new ArgumentOutOfRangeException("Coupling Mode");
			CouplingMode = (CouplingMode) Enum.ToObject(typeof (CouplingMode), index);
		}

		public CouplingMode CouplingMode { get; set; }

		public static bool ThisIsMe(string header)
		{
			return ThisIsMe(Header, header);
		}

		public static string QueryMessage()
		{
			return QueryMessage(Header);
		}

		public static string GetMessage(CouplingMode state)
		{
			// A mode whose integer value is 1 yields $PIXSE,CONFIG,LG2CPL,1, and then the checksum
			// and CRLF are appended.
			var requestCommand = string.Format("$PIXSE,CONFIG,{0},{1}",
				Header,
				(int) state);
			requestCommand = requestCommand + NmeaSentence.GetChecksum(requestCommand) +
			                 "\r\n";


			return requestCommand;
		}

		public static async Task<Dvl2CouplingSentence> SetAsync(
			IIxBlueRequester requester, CouplingMode config, double timeout)
		{
			var output =
				(Dvl2CouplingSentence)
					await requester.SendConfigMessageAndGetReplyAsync(GetMessage(config), QueryMessage(), Header, timeout);

			if (output == null || config != output.CouplingMode)
				throw new InsCommandFailedException("Failed to set Dvl2 Coupling Mode");

			return output;
		}

		public static async Task<Dvl2CouplingSentence> GetAsync(IIxBlueRequester requester, double timeout)
		{
			return (Dvl2CouplingSentence) await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
		}

		public bool Equals(Dvl2CouplingSentence other)
		{
			if (other == null) return false;
			return other.CouplingMode == CouplingMode;
		}
	}
}
