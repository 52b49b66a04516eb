namespace ElleVo.Surface.SqlSurface.BusinessLogic
{
    using System;
    using System.IO;
    using System.IO.Packaging;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DomainModel;
    using ElleVo.Surface.SqlSurface.Models;
    using Newtonsoft.Json;

    /// <summary>Update the settings of a DTM held in a package file.</summary>
    internal class FileDtmUpdateService
    {
        private readonly string packagePath;
        private readonly Dtm dtm;


        /// <summary>Initializes a new instance of the FileDtmUpdateService class.</summary>
        /// <param name="packagePath">Path of the package after the update.</param>
        /// <param name="dtm">The DTM as it is now stored.</param>
        public FileDtmUpdateService(string packagePath, Dtm dtm)
        {
            if (string.IsNullOrWhiteSpace(packagePath) || dtm == null)
            {
                throw new ArgumentNullException();
            }

            this.packagePath = packagePath;
            this.dtm = dtm;
        }


        /// <summary>
        /// Writes the spec's settings into the package's settings part. When the name changes, the
        /// package is first moved from the path of the old name to the new path.
        /// </summary>
        /// <returns>The updated DTM.</returns>
        public Dtm UpdateDtm(DtmUpdateSpec dtmToUpdate)
        {
            if (dtmToUpdate == null)
            {
                throw new ArgumentNullException();
            }

            var oldPath = FileDtm.FileDtmPath(this.dtm.Name);
            if (!string.Equals(Path.GetFullPath(oldPath), Path.GetFullPath(this.packagePath), StringComparison.OrdinalIgnoreCase) && File.Exists(oldPath))
            {
                File.Move(oldPath, this.packagePath);
            }

            DtmUpdate.Apply(dtmToUpdate, this.dtm);

            using (var package = Package.Open(this.packagePath, FileMode.Open, FileAccess.ReadWrite))
            {
                var settingsPart = package.GetPart(PackUriHelper.CreatePartUri(FileDtmCreationService.settingsUri));

                // FileMode.Create truncates the part, so no tail of a longer earlier JSON remains.
                using (var stream = settingsPart.GetStream(FileMode.Create, FileAccess.Write))
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(JsonConvert.SerializeObject(this.dtm));
                }
            }

            return this.dtm;
        }
    }
}
