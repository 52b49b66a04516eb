using System;
using System.IO;
using System.Text;

namespace Infragistics.Documents.Reports.XPS
{
	/// <summary>
	/// Writes the markup of an XPS part into a stream, as UTF-8 without a byte order mark.
	/// </summary>
	internal class Writer
	{
		private static readonly Encoding Utf8 = new UTF8Encoding(false);

		private readonly MemoryStream _stream;

		public Writer(MemoryStream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			_stream = stream;
		}

		public void Write(string text)
		{
			byte[] bytes = Utf8.GetBytes(text);
			_stream.Write(bytes, 0, bytes.Length);
		}

		public byte[] ToArray()
		{
			return _stream.ToArray();
		}
	}
}
