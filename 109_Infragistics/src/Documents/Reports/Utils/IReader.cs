namespace Infragistics.Documents.Reports.Utils
{
	using System;

	/// <summary>
	/// Defines internal <b>Reader</b> class for reading binary data from stream.
	/// </summary>
	internal interface IReader
	{
		/// <summary>
		/// Reads a single byte and return received value.
		/// </summary>
		/// <returns>Returns readed value.</returns>
		int ReadByte();

		/// <summary>
		/// Reads a block of a [specified buffer size] bytes.
		/// </summary>
		/// <param name="size">Block size.</param>
		/// <returns>Returns readed block.</returns>
		byte[] ReadBlock(int size);

		/// <summary>
		/// Reads a block into a specified buffer.
		/// </summary>
		/// <param name="buffer">Buffer.</param>
		void ReadBlock(byte[] buffer);

		/// <summary>
		/// Reads a block of specifid size.
		/// </summary>
		/// <param name="buffer">Buffer.</param>
		/// <param name="size">Block size.</param>
		void ReadBlock(byte[] buffer, int size);

		/// <summary>
		/// Reads a block of specified size starting from specified index.
		/// </summary>
		/// <param name="buffer">Buffer.</param>
		/// <param name="offset">Buffer offset.</param>
		/// <param name="size">Block size.</param>
		void ReadBlock(byte[] buffer, int offset, int size);

		/// <summary>
		/// Reads a character.
		/// </summary>
		/// <returns>Returns readed character.</returns>
		char ReadChar();

		/// <summary>
		///  Reads a <b>boolean</b> and return received value.
		/// </summary>
		/// <returns>Returns readed value.</returns>
		bool ReadBoolean();

		/// <summary>
		/// Reads a <b>short</b> and return received value.
		/// </summary>
		/// <returns>Returns received value.</returns>
		short ReadShort();

		/// <summary>
		/// Reads a <b>int</b> and return received value.
		/// </summary>
		/// <returns>Returns readed value.</returns>
		int ReadInt();

		/// <summary>
		/// Reads a <b>float</b> and return received value.
		/// </summary>
		/// <returns>Returns received value.</returns>
		float ReadFloat();

		/// <summary>
		/// Closes the reader marking current file position.
		/// </summary>
		void Close();
	}
}
