/*
 * Presents a File as a shared asset for network sync: the id, the relative name as both name and
 * description, RowVersion as the version, the file's XML, and one StreamBlob carrying the content.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;

namespace ElleVo.Files.NetworkServices
{
    internal class FileAsset : ISharedAsset, IUniqueName, IHaveBlobs
    {
        private readonly File file;

        public FileAsset(File file)
        {
            this.file = file ?? throw new ArgumentNullException();
            // The blob is built here, but StreamBlob reads the file content only when a stream is
            // first requested.
            Blobs = new[] { new StreamBlob(file) };
        }

        public Guid Id => file.Id;

        public string Name => file.FileNameRelativeToProjectRoot;

        public string Description => file.FileNameRelativeToProjectRoot;

        /// <summary>
        /// FileSyncService.NotifyItemUpdated sets RowVersion, and an empty value marks the file as
        /// not yet synced.
        /// </summary>
        public string Version => file.RowVersion;

        public System.Xml.Linq.XElement Element => file.ToXElement("File");

        public IDbBlob[] Blobs { get; set; }

        public AssetDTO ToDTO() =>
            new AssetDTO
            {
                Id = Id,
                XmlData = Element.ToString()
            };
    }
}
