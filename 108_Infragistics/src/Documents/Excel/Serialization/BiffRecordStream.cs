using System;
using System.IO;
using System.Text;

namespace Infragistics.Documents.Excel.Serialization
{
	/// <summary>
	/// Reads the data of BIFF records: little-endian integers, raw bytes and the XLUnicodeString forms.
	/// </summary>
	internal class BiffRecordStream
	{
		private readonly Stream _stream;

		public BiffRecordStream(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			_stream = stream;
		}

		protected Stream BaseStream
		{
			get { return _stream; }
		}

		public long Position
		{
			get { return _stream.Position; }
			set { _stream.Position = value; }
		}

		public long Length
		{
			get { return _stream.Length; }
		}

		public long Seek(long offset, SeekOrigin origin)
		{
			return _stream.Seek(offset, origin);
		}

		/// <summary>
		/// Reads one byte, or returns -1 at the end of the stream.
		/// </summary>
		public int ReadByte()
		{
			return _stream.ReadByte();
		}

		public byte[] ReadBytes(int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = _stream.Read(buffer, read, count - read);
				if (n <= 0)
					throw new EndOfStreamException();
				read += n;
			}

			return buffer;
		}

		public ushort ReadUInt16()
		{
			byte[] b = ReadBytes(2);
			return (ushort)(b[0] | (b[1] << 8));
		}

		public uint ReadUInt32()
		{
			byte[] b = ReadBytes(4);
			return (uint)(b[0] | (b[1] << 8) | (b[2] << 16) | (b[3] << 24));
		}

		/// <summary>
		/// Reads an XLUnicodeStringNoCch ([MS-XLS] 2.5.296) of the given character count: a flag byte (bit 0 set for
		/// two-byte UTF-16LE characters, clear for one-byte characters holding the low byte) and the characters.
		/// </summary>
		public string ReadXLUnicodeStringNoCch(int cch)
		{
			int flags = ReadByte();
			if (flags < 0)
				throw new EndOfStreamException();

			bool highByte = (flags & 0x01) != 0;
			if (highByte)
				return Encoding.Unicode.GetString(ReadBytes(cch * 2));

			byte[] bytes = ReadBytes(cch);
			char[] chars = new char[cch];
			for (int i = 0; i < cch; i++)
				chars[i] = (char)bytes[i];
			return new string(chars);
		}
	}
}
