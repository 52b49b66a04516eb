/*
 * Stored record for one document file, kept as a path relative to the shared document store,
 * together with the logic to open it. Launch sends a .pdf file that carries a page number to
 * PdfCoordinator. Any other file, including a PDF without a page, goes to the shell through
 * Process.Start on a worker task.
 */
using ElleVo.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Documents.Models
{
    public class DocReference
    {
        public DocReference() {
        }

        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public virtual ICollection<ObjectDocument> ObjectDocuments { get; set; }
        public DateTime AddedTimeUtc { get; set; }
        public string RelativePath { get; set; }
        public int? PdfPageNumber { get; set; }
        public bool Deleted { get; set; }

        public virtual List<ChangeLog> AssociatedLogs { get; set; }

        [NotMapped]
        public bool FileExists => File.Exists(GetFullPath());

        /// <summary>
        /// A RelativePath of "Plans\a.pdf" gives the store folder plus Plans\a.pdf. An absolute
        /// RelativePath replaces the store folder entirely, as Path.Combine does with a rooted
        /// second argument.
        /// </summary>
        public string GetFullPath() => Path.Combine(DocumentService.DocumentStoreLocation, RelativePath);

        public bool IsPdf() {
            string current = Path.GetExtension(GetFullPath());
            // Trim strips leading and trailing '*' and '.' characters, so ".PDF" becomes "pdf".
            return current != null && current.ToLowerInvariant().Trim("*.".ToCharArray()) == "pdf";
        }

        public void Launch()
        {
            if (IsPdf())
            {
                LaunchPdf();
                return;
            }
            LaunchGeneral();
        }

        private void LaunchGeneral()
        {
            Task.Run(() => System.Diagnostics.Process.Start(GetFullPath()));
        }

        private void LaunchPdf()
        {

            if (PdfPageNumber == null)
            {
                LaunchGeneral();
                return;
            }
            var coordinator = new PdfCoordinator();
            coordinator.SetPdfFile(GetFullPath(), (int) PdfPageNumber);
        }
    }
}
