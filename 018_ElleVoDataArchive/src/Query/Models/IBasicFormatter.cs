/*
 * Exposes observations already formatted as one string each.
 */
using System.Collections.Generic;

namespace ElleVo.DataArchive.Query.Models
{
  internal interface IBasicFormatter
  {
    IList<string> FormattedObservations { get; }
  }
}
