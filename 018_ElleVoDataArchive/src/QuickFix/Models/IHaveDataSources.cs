/*
 * Exposes a read-only list of data sources, the per-fix and per-source attribute names, and a
 * notice for config changes.
 */
using System.Collections.Generic;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.QuickFix.Models
{
  internal interface IHaveDataSources
  {
    IReadOnlyList<DataSource> DataSources { get; }
    IEnumerable<string> GetPerFixAttributes();
    IEnumerable<string> GetSourceAttributes();
    void NotifyConfigChanged();
  }
}
