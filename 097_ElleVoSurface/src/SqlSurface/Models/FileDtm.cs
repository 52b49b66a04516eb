/*
 * Wraps a Dtm in DtmBase and ties it to a package file in the shared seafloor project folder. The
 * file is named after the DTM, with characters invalid in file names replaced by '_', and has the
 * extension .dtmpkg.
 */
using System.IO;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Surface.SqlSurface.CommandModel;
using ElleVo.Surface.SqlSurface.DomainModel;

namespace ElleVo.Surface.SqlSurface.Models
{
    public class FileDtm : DtmBase
    {
        public static string FileDtmPath(string name)
        {
            return Path.ChangeExtension(GetPath(name), ".dtmpkg");
        }

        private static string GetPath(string dtmName)
        {
            var name = FileHelpers.MakeValidFileName(dtmName, '_');
            return Path.Combine(Config.SharedVisuals3DSeafloorProjectFolder, name);
        }

        public FileDtm(Dtm dtm) : base(dtm)
        {
        }

        internal override void UpdateDtm(DtmUpdateSpec spec)
        {
            // The package path comes from spec.Name. The returned Dtm replaces the wrapped one
            // before listeners are notified.
            var service = new BusinessLogic.FileDtmUpdateService(FileDtmPath(spec.Name), dtm);
            dtm = service.UpdateDtm(spec);
            NotifyChanged();
        }
    }
}
