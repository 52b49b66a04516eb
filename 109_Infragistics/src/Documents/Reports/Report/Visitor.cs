namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Walks laid-out elements: <see cref="Process"/> on the way in, <see cref="Exit"/> on the way out. Does nothing
	/// unless overridden.
	/// </summary>
	internal abstract class Visitor
	{
		public virtual void Process(Element element)
		{
		}

		public virtual void Exit(Element element)
		{
		}
	}
}
