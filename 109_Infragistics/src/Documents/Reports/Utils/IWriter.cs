namespace Infragistics.Documents.Reports.Utils
{
	using System;

	/// <summary>
	/// Interface for binary stream writer.
	/// </summary>
	internal interface IWriter
	{
		/// <summary>
		/// Writes a single byte into the stream.
		/// </summary>
		/// <param name="b">Byte.</param>
		void WriteByte(byte b);

		/// <summary>
		/// Writes a buffer into the stream.
		/// </summary>
		/// <param name="buffer">Bytes buffer.</param>
		void WriteBlock(byte[] buffer);

		/// <summary>
		/// Writes a part of buffer into the stream.
		/// </summary>
		/// <param name="buffer">Butes buffer.</param>
		/// <param name="size">Buffer size.</param>
		void WriteBlock(byte[] buffer, int size);

		/// <summary>
		/// Writes a part of buffer into the stream.
		/// </summary>
		/// <param name="buffer">Bytes buffer.</param>
		/// <param name="offset">Block offset.</param>
		/// <param name="size">Block size.</param>
		void WriteBlock(byte[] buffer, int offset, int size);

		/// <summary>
		/// Writes a character into the stream.
		/// </summary>
		/// <param name="value">Character.</param>
		void WriteChar(char value);

		/// <summary>
		/// Writes a boolean value into the stream.
		/// </summary>
		/// <param name="value">Boolean value.</param>
		void WriteBoolean(bool value);

		/// <summary>
		/// Writes a short value into the stream.
		/// </summary>
		/// <param name="value">Short value.</param>
		void WriteShort(short value);

		/// <summary>
		/// Writes an integer value into the stream.
		/// </summary>
		/// <param name="value">Integer value.</param>
		void WriteInt(int value);

		/// <summary>
		/// Writes a float value into the stream.
		/// </summary>
		/// <param name="value">Float value.</param>
		void WriteFloat(float value);

		/// <summary>
		/// Sets a writer marker.
		/// </summary>
		/// <returns>Returns a marker for current position in the stream.</returns>
		IMarker Close();
	}
}
