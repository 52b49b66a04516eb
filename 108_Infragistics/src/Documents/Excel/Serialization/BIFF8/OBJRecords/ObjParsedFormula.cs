using System;
using System.Linq;
using Infragistics.Documents.Excel;
using System.IO;
using System.Diagnostics.Contracts;

namespace Infragistics.Documents.Excel.Serialization.BIFF8.OBJRecords
{
	/// <summary>
	/// Parsed formula in obj record.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Specifies a parsed formula as a sequence of tokens in Reverse Polish notation.
	/// </para>
	/// <para>
	/// MSDN: [MS-XLS] 2.5.98.99
	/// </para>
	/// </remarks>
	internal class ObjectParsedFormula
	{
		uint unused;
		Rgce rgce;

		ObjectParsedFormula()
		{
		}

		public Formula GetFormula()
		{
			if (this.rgce == null)
				return null;
			return this.rgce.Formula;
		}

		public static ObjectParsedFormula Load(BiffRecordStream stream)
		{
			ObjectParsedFormula record = new ObjectParsedFormula();
			// Bit 0x1000 is cleared so it is not counted in the token length. Save writes the full
			// word as the length, so that bit goes out as zero.
			ushort cce = (ushort)(stream.ReadUInt16() & 0xEFFF);
			record.unused = stream.ReadUInt32();
			record.rgce = Rgce.Load(stream, cce);
			return record;
		}

		public void Save(Biff8RecordStream stream)
		{
			// With no tokens, nothing is written, not even the length word or the unused field.
			if (this.rgce == null)
				return;
			
			// Placeholder for the token length, known only once the tokens are written.
			stream.Write(0);

			stream.Write(this.unused);
			long head = stream.Position;
			this.rgce.Save(stream);
			long tail = stream.Position;

			ushort cce = (ushort)(tail - head);
			// Back-patch the placeholder: it sits six bytes before the token data, the two-byte
			// length word plus the four-byte unused field. For example, 11 bytes of tokens put 11
			// there.
			stream.Position = head - 6;
			stream.Write(cce);

			stream.Position = tail;
		}

	}

	/// <summary>
	/// Indicates the linked data for the form control. 
	/// </summary>
	/// <remarks>
	/// <para>
	/// MSDN: [MS-XLS] 2.5.98.76
	/// </para>
	/// </remarks>
	internal class ObjLinkFmla
	{
		ObjFmla fmla;

		ObjLinkFmla()
		{
		}

		public void Save(Biff8RecordStream stream, Obj owner)
		{
			if (this.fmla == null)
				return;

			OBJRecordType linkType;

			// MSDN: The ftLinkFmla record MUST be ignored if the ft field of the CMO record contains a value different than the ones in the following table. 
			switch (owner.Cmo.Ot)
			{
				case ObjectType.CheckBox:
				case ObjectType.OptionButton:
					linkType = OBJRecordType.LinkFmlaLb;
					break;
				case ObjectType.Spinner:
				case ObjectType.ScrollBar:
				case ObjectType.ListBox:
				case ObjectType.ComboBox:
					linkType = OBJRecordType.LinkFmlaFor;
					break;
				case ObjectType.EditBox:
				case ObjectType.Label:
				case ObjectType.DialogBox:
				case ObjectType.GroupBox:
				// Other object types write nothing, not even the type word. TryLoad likewise
				// returns null for them.
				default:
					return;
			}

			// The type word comes before the formula, in the same order that TryLoad reads and
			// checks them.
			stream.Write((UInt16)linkType);
			this.fmla.Save(stream);
		}

		public static ObjLinkFmla TryLoad(Biff8RecordStream stream, Obj owner)
		{
			switch (owner.Cmo.Ot)
			{
				case ObjectType.CheckBox:
				case ObjectType.OptionButton:
					// A missing link subrecord is not an error: the stream stays in place and null
					// is returned.
					if (!ObjUtilities.ReadAndVerifyFt(stream, OBJRecordType.LinkFmlaLb, false))
						return null;
					break;
				case ObjectType.Spinner:
				case ObjectType.ScrollBar:
				case ObjectType.ListBox:
				case ObjectType.ComboBox:
					if (!ObjUtilities.ReadAndVerifyFt(stream, OBJRecordType.LinkFmlaFor, false))
						return null;
					break;
				default:
					return null;
			}

			ObjLinkFmla record = new ObjLinkFmla();
			record.fmla = ObjFmla.Load(stream);
			return record;
		}

		/// <summary>
		/// Gets the fmla.
		/// </summary>
		/// <value>The fmla.</value>
		public ObjFmla Fmla { get { return this.fmla; } }
	}

	/// <summary>
	/// Static class that provides some utility functions for parsing the Obj subrecords.
	/// </summary>
	internal static class ObjUtilities
	{
		public static bool ReadAndVerifyFt(BiffRecordStream stream, OBJRecordType expectedFt)
		{
			return ReadAndVerifyFt(stream, expectedFt, true);
		}

		public static bool ReadAndVerifyFt(BiffRecordStream stream, OBJRecordType expectedFt, bool isRequired)
		{
			OBJRecordType fortType = (OBJRecordType)stream.ReadUInt16();
			if (fortType != expectedFt)
			{
				// Step back over the two bytes just read so the caller can read the stream again
				// from the same spot.
				stream.Seek(-2, SeekOrigin.Current);
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Parse the data necessary to determine the OCX control if it is embedded in a sheet 2010 control
	/// </summary>
	internal class PictFmlaEmbedInfo
	{
		string strClass;

		private PictFmlaEmbedInfo() {}

		public static PictFmlaEmbedInfo Load(Biff8RecordStream stream)
		{
			var info = new PictFmlaEmbedInfo();
			stream.ReadByte(); // catm ... this is reserved I believe
			var cbOCX = (byte)stream.ReadByte();
			stream.ReadByte(); // unused2 is the next byte.
			
			// A zero count means no class string follows. Save writes a zero count when the string
			// is null.
			if (cbOCX != 0)
				info.strClass = stream.ReadXLUnicodeStringNoCch(cbOCX);
			
			return info;
		}

		public void Save(Biff8RecordStream stream)
		{
			byte cbOCX = 0;
			if (this.strClass != null)
				cbOCX = (byte)this.strClass.Length;
			stream.WriteByte(3); // catm - the class moniker flag
			stream.WriteByte(cbOCX);
			stream.WriteByte(0); // unused2 - no accompanying license key
			stream.WriteXLUnicodeStringNoCch(this.strClass);
		}

		public string StrClass
		{
			get
			{
				return this.strClass;
			}
		}
	}

	/// <summary>
	/// Parsed formula in PictFmla.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Specifies a parsed formula as a sequence of tokens in Reverse Polish notation.
	/// </para>
	/// <para>
	/// MSDN: [MS-XLS] 2.5.197.7
	/// </para>
	/// </remarks>
	internal class Rgce
	{
		Formula formula;

		Rgce()
		{
		}

		public static Rgce Load(BiffRecordStream stream, ushort length)
		{
			Rgce rgce = new Rgce();
			int bytesRead = 0;
			byte[] rawBytes = stream.ReadBytes(length);
			// we have to read the data from the stream, because there may be extra rgb data
			rgce.formula = Formula.Load(stream, length, FormulaType.Undefined, ref rawBytes, ref bytesRead);
			return rgce;
		}

		public void Save(Biff8RecordStream stream)
		{
			if (this.formula == null)
				return;
			this.formula.Save(stream, false, false);
		}

		public Formula Formula
		{
			get { return this.formula; }
		}
	}
}
