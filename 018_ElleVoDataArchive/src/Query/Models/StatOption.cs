/*
 * Bit flags for statistics that can be combined; Min | Max, for example, is 6.
 */
using System;

namespace ElleVo.DataArchive.Query.Models
{
  [Flags]
  public enum StatOption
  {
    None = 0,
    Average = 1,
    Min = 2,
    Max = 4,
    StandardDeviation = 8
  }
}
