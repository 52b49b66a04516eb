/*
 * Writes an object's CSV form into a StreamWriter the caller supplies.
 */
using System.IO;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public interface IExportCsv
    {
        void ExportCsv(StreamWriter writer);
    }
}
