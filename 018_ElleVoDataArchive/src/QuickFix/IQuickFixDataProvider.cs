/*
 * Asynchronously supplies the read-only list of fix sources.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElleVo.DataArchive.QuickFix
{
  internal interface IQuickFixDataProvider
  {
    Task<IReadOnlyList<FixSourceDto>> GetFixSourcesAsync();
  }
}
