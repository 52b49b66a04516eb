namespace Infragistics.Documents.Reports.PDF.Atoms
{
	/// <summary>
	/// A reference to an indirect object: "id 0 R".
	/// </summary>
	internal class Reference : IAtom
	{
		private readonly IObject _target;

		public Reference(IObject target)
		{
			_target = target;
		}

		public void Write(Writer writer)
		{
			writer.Write(_target.Id);
			writer.Write(" 0 R");
		}
	}
}
