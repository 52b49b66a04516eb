using System.IO;

namespace Infragistics.Documents.Excel.Serialization.BIFF8.OBJRecords
{
	/// <summary>
	/// A formula of an Obj subrecord ([MS-XLS] 2.5.143 ObjFmla): its byte count, the parsed formula and, for a
	/// picture formula of an embedded control, its embed information; padded to an even length.
	/// </summary>
	internal class ObjFmla
	{
		private ObjectParsedFormula _formula;

		private ObjFmla()
		{
		}

		public ObjectParsedFormula Formula
		{
			get { return _formula; }
		}

		public static ObjFmla Load(BiffRecordStream stream)
		{
			ObjFmla record = new ObjFmla();
			ushort cbFmla = stream.ReadUInt16();
			long start = stream.Position;

			if (cbFmla > 0)
				record._formula = ObjectParsedFormula.Load(stream);

			// The byte count covers the formula, any embed information and the padding, so the
			// stream goes on from the end of the whole structure.
			stream.Seek(start + cbFmla, SeekOrigin.Begin);
			return record;
		}

		public void Save(Biff8RecordStream stream)
		{
			long lengthPosition = stream.Position;
			stream.Write(0);

			long start = stream.Position;
			if (_formula != null)
				_formula.Save(stream);

			// Pad to an even number of bytes.
			if (((stream.Position - start) & 1) != 0)
				stream.WriteByte(0);

			long end = stream.Position;
			stream.Position = lengthPosition;
			stream.Write((ushort)(end - start));
			stream.Position = end;
		}
	}
}
