/*
 * Holds one int and writes it as invariant-culture decimal text, so -5 is written as -5.
 */
namespace Infragistics.Documents.Reports.PDF.Atoms
{
	/// <summary>
	/// A PDF integer.
	/// </summary>
	internal class Integer : IAtom
	{
		private readonly int _value;

		public Integer(int value)
		{
			_value = value;
		}

		public void Write(Writer writer)
		{
			writer.Write(_value);
		}
	}
}
