/*
 * Contract for a named, described, prioritised source of report page definitions.
 */
using System.Collections.Generic;

namespace ElleVo.ReportBuilder
{
	public interface IReportBuilder
	{
		string Name { get; }
		string Description { get; }
		int Priority { get; }
		IEnumerable<PageDefinition> BuildPages();
	}
}
