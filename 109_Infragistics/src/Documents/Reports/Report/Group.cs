namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A box whose content is stacked from the top down.
	/// </summary>
	internal class Group : Container, IGroup
	{
		public Group(Report report, object parent) :
			base(report, parent)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.Group; }
		}
	}
}
