using System.IO;
using System.Text;

namespace Infragistics.Documents.Excel.Serialization.BIFF8
{
	/// <summary>
	/// Reads and writes the data of BIFF8 records.
	/// </summary>
	internal class Biff8RecordStream : BiffRecordStream
	{
		public Biff8RecordStream(Stream stream)
			: base(stream)
		{
		}

		public void WriteByte(byte value)
		{
			BaseStream.WriteByte(value);
		}

		public void Write(ushort value)
		{
			BaseStream.WriteByte((byte)value);
			BaseStream.WriteByte((byte)(value >> 8));
		}

		public void Write(uint value)
		{
			BaseStream.WriteByte((byte)value);
			BaseStream.WriteByte((byte)(value >> 8));
			BaseStream.WriteByte((byte)(value >> 16));
			BaseStream.WriteByte((byte)(value >> 24));
		}

		public void Write(byte[] bytes)
		{
			BaseStream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Writes an XLUnicodeStringNoCch ([MS-XLS] 2.5.296): the flag byte and the characters, one byte each when
		/// every character fits in one, UTF-16LE otherwise. A null string writes nothing.
		/// </summary>
		public void WriteXLUnicodeStringNoCch(string value)
		{
			if (value == null)
				return;

			bool highByte = false;
			foreach (char c in value)
			{
				if (c > 0xFF)
				{
					highByte = true;
					break;
				}
			}

			WriteByte(highByte ? (byte)1 : (byte)0);
			if (highByte)
			{
				Write(Encoding.Unicode.GetBytes(value));
			}
			else
			{
				foreach (char c in value)
					WriteByte((byte)c);
			}
		}
	}
}
