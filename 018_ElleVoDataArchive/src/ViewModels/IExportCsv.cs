/*
 * Writes CSV output to a supplied StreamWriter.
 */
using System.IO;

namespace ElleVo.DataArchive.ViewModels
{
  internal interface IExportCsv
  {
    void ExportCsv(StreamWriter writer);
  }
}
