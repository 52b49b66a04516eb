/*
 * Deletes the package file of a DTM, locating it from the DTM name with the same path lookup that
 * the file creation service uses.
 */
namespace ElleVo.Surface.SqlSurface.BusinessLogic
{
    using System;
    using System.IO;
    using ElleVo.Common;
    using ElleVo.NavViewCore.DTM;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DatabaseContext;
    using ElleVo.Surface.SqlSurface.DomainModel;
    using ElleVo.Surface.SqlSurface.Models;

    /// <summary>Remove the package file of a DTM.</summary>
    internal class FileDtmRemovalService
    {

        /// <summary>Initializes a new instance of the FileDtmRemovalService class.</summary>
       
        public FileDtmRemovalService()
        {
        }

        /// <summary>
        /// Throws ArgumentNullException for a null DTM. File.Delete raises no error when the file
        /// is already gone.
        /// </summary>
        public void RemoveDtm(IDtm dtmToRemove)
        {
            if (dtmToRemove == null)
            {
                throw new ArgumentNullException();
            }

            var filePath = FileDtm.FileDtmPath(dtmToRemove.Name);

            File.Delete(filePath);
        }

        private string GetPath(string dtmName)
        {
            return Path.Combine(Config.SharedVisuals3DSeafloorProjectFolder, dtmName);
        }

    }
}
