/*
 * Formats observations into several strings each, exposing them by index, along with the output
 * items used and a header suffix per item.
 */
using System.Collections.Generic;
using ElleVo.Common;

namespace ElleVo.DataArchive.Query.Models
{
  internal interface ICompoundFormatter
  {
    IList<IEnumerable<string>> MultiFormattedObservations { get; }
    IEnumerable<string> ListOfElementsAt(int index);
    IList<FormattableItem> OutputItems { get; set; }
    string GetHeaderSuffix(OutputItem outputItem);
  }
}
