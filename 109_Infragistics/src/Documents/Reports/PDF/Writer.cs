using System;
using System.Globalization;
using System.IO;

namespace Infragistics.Documents.Reports.PDF
{
	/// <summary>
	/// Writes PDF syntax to a stream: numbers and keywords as ASCII, single bytes as they are.
	/// </summary>
	internal class Writer
	{
		private readonly Stream _stream;

		public Writer(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			_stream = stream;
		}

		public long Position
		{
			get { return _stream.Position; }
		}

		public void Write(int value)
		{
			Write(value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes each character as one byte (PDF syntax is 8 bit); characters above 255 are written as '?'.
		/// </summary>
		public void Write(string text)
		{
			foreach (char ch in text)
			{
				_stream.WriteByte(ch < 256 ? (byte)ch : (byte)'?');
			}
		}

		public void Write(byte value)
		{
			_stream.WriteByte(value);
		}

		public void Write(byte[] data)
		{
			_stream.Write(data, 0, data.Length);
		}
	}
}
