using System;
using System.IO;
using System.Text;

namespace Infragistics.Documents.Reports.TTF
{
	/// <summary>
	/// A TrueType font file: its data and the PostScript name from its 'name' table.
	/// </summary>
	internal class Font
	{
		public Font(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			using (var copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				Data = copy.ToArray();
			}

			PostScriptName = ReadPostScriptName(Data);
		}

		public byte[] Data { get; }

		/// <summary>
		/// Name record 6, or null when the file has none.
		/// </summary>
		public string PostScriptName { get; }

		private static string ReadPostScriptName(byte[] data)
		{
			if (data.Length < 12)
			{
				return null;
			}

			int tables = U16(data, 4);
			for (int i = 0; i < tables; i++)
			{
				int entry = 12 + (16 * i);
				if (entry + 16 > data.Length)
				{
					return null;
				}

				if (Encoding.ASCII.GetString(data, entry, 4) != "name")
				{
					continue;
				}

				int table = (int)U32(data, entry + 8);
				int count = U16(data, table + 2);
				int strings = table + U16(data, table + 4);
				for (int r = 0; r < count; r++)
				{
					int record = table + 6 + (12 * r);
					int platform = U16(data, record);
					int nameId = U16(data, record + 6);
					int length = U16(data, record + 8);
					int offset = strings + U16(data, record + 10);
					if (nameId != 6 || offset + length > data.Length)
					{
						continue;
					}

					// Windows and Unicode records are UTF-16 big-endian; Macintosh ones are single-byte.
					return platform == 1
						? Encoding.ASCII.GetString(data, offset, length)
						: Encoding.BigEndianUnicode.GetString(data, offset, length);
				}
			}

			return null;
		}

		private static int U16(byte[] data, int offset)
		{
			return (data[offset] << 8) | data[offset + 1];
		}

		private static uint U32(byte[] data, int offset)
		{
			return ((uint)U16(data, offset) << 16) | (uint)U16(data, offset + 2);
		}
	}
}
