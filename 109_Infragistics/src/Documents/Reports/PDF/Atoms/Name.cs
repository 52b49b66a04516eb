using System.Globalization;

namespace Infragistics.Documents.Reports.PDF.Atoms
{
	/// <summary>
	/// A PDF name, written as /Value. With escaping on, characters outside the regular set are written as #xx.
	/// A value in parentheses is a string key and is written as it is.
	/// </summary>
	internal class Name : IAtom
	{
		private readonly string _value;
		private readonly bool _escape;

		public Name(string value)
			: this(value, true)
		{
		}

		public Name(string value, bool escape)
		{
			_value = value;
			_escape = escape;
		}

		public void Write(Writer writer)
		{
			if (_value.StartsWith("(") && _value.EndsWith(")"))
			{
				writer.Write(_value);
				return;
			}

			writer.Write((byte)'/');
			if (!_escape)
			{
				writer.Write(_value);
				return;
			}

			foreach (char ch in _value)
			{
				if (ch < 33 || ch > 126 || "#/()<>[]{}%".IndexOf(ch) >= 0)
				{
					writer.Write("#" + (ch & 0xFF).ToString("X2", CultureInfo.InvariantCulture));
				}
				else
				{
					writer.Write((byte)ch);
				}
			}
		}
	}
}
