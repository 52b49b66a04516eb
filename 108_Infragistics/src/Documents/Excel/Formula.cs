using System;
using Infragistics.Documents.Excel.Serialization;
using Infragistics.Documents.Excel.Serialization.BIFF8;

namespace Infragistics.Documents.Excel
{
	/// <summary>
	/// A formula as BIFF8 stores it: its tokens in Reverse Polish notation ([MS-XLS] 2.5.198.104 Rgce), kept as
	/// read so they are written back unchanged.
	/// </summary>
	internal class Formula
	{
		private readonly byte[] _tokens;
		private readonly FormulaType _type;

		private Formula(byte[] tokens, FormulaType type)
		{
			_tokens = tokens;
			_type = type;
		}

		public FormulaType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// The token bytes of the formula.
		/// </summary>
		public byte[] Tokens
		{
			get { return (byte[])_tokens.Clone(); }
		}

		/// <summary>
		/// Loads a formula of <paramref name="length"/> token bytes from <paramref name="rawBytes"/>, which the caller
		/// has already read from the stream; <paramref name="bytesRead"/> moves past the bytes used.
		/// </summary>
		public static Formula Load(BiffRecordStream stream, int length, FormulaType type, ref byte[] rawBytes, ref int bytesRead)
		{
			if (rawBytes == null)
				throw new ArgumentNullException("rawBytes");

			int count = Math.Min(length, rawBytes.Length - bytesRead);
			if (count < 0)
				count = 0;

			byte[] tokens = new byte[count];
			Array.Copy(rawBytes, bytesRead, tokens, 0, count);
			bytesRead += count;
			return new Formula(tokens, type);
		}

		/// <summary>
		/// Writes the token bytes; with <paramref name="writeLength"/> they are preceded by their byte count, and with
		/// <paramref name="writeExtraData"/> by nothing more, since no extra token data is kept.
		/// </summary>
		public void Save(Biff8RecordStream stream, bool writeLength, bool writeExtraData)
		{
			if (writeLength)
				stream.Write((ushort)_tokens.Length);

			stream.Write(_tokens);
		}
	}

	/// <summary>
	/// Where a formula is used, which decides the tokens it may hold.
	/// </summary>
	internal enum FormulaType
	{
		Undefined,
		Formula,
		SharedFormula,
		ArrayFormula,
		NamedReferenceFormula,
		ExternalNamedReferenceFormula,
		ListDataValidationFormula,
		DataValidationFormula,
		ConditionalFormatFormula,
	}
}
