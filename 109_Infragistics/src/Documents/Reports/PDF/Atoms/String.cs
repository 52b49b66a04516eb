namespace Infragistics.Documents.Reports.PDF.Atoms
{
	/// <summary>
	/// A PDF literal string, written in parentheses with \, ( and ) escaped.
	/// </summary>
	internal class String : IAtom
	{
		private readonly string _value;

		public String(string value)
		{
			_value = value ?? string.Empty;
		}

		public void Write(Writer writer)
		{
			writer.Write((byte)'(');
			foreach (char ch in _value)
			{
				if (ch == '\\' || ch == '(' || ch == ')')
				{
					writer.Write((byte)'\\');
				}

				writer.Write(ch < 256 ? (byte)ch : (byte)'?');
			}

			writer.Write((byte)')');
		}
	}
}
