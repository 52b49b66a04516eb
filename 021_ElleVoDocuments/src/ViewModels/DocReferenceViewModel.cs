/*
 * Wraps one DocReference for display. It passes the model's fields through and formats the added
 * time and the page number as text. Its Open command launches the document and is enabled only
 * while the model reports that the file exists.
 */
using System;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using ElleVo.Documents.Models;

namespace ElleVo.Documents.ViewModels
{
    /// <summary>
    /// A read-only row for one stored document of an object.
    /// </summary>
    public class DocReferenceViewModel : Screen
    {
        private readonly DocReference docReference;
        private RelayCommand openCommand;

        public DocReferenceViewModel(DocReference docReference)
        {
            this.docReference = docReference;
        }

        public int Id => docReference.Id;

        public string Name => docReference.Name;

        public string Category => docReference.Category;

        public string RelativePath => docReference.RelativePath;

        /// <summary>
        /// The stored time is marked as UTC before ToUserString formats it, whatever kind it was
        /// read with.
        /// </summary>
        public string AddedTime => DateTime.SpecifyKind(docReference.AddedTimeUtc, DateTimeKind.Utc).ToUserString();

        /// <summary>
        /// "--" when the document has no PDF page.
        /// </summary>
        public string PageNumber => docReference.PdfPageNumber.HasValue ? docReference.PdfPageNumber.Value.ToString() : "--";

        public bool FileExists => docReference.FileExists;

        #region Commands

        public ICommand OpenCommand
        {
            get
            {
                // Built on first use and then reused, so every binding gets the same command
                // instance.
                if (openCommand == null)
                    openCommand = new RelayCommand(param => this.Open(), param => this.CanOpen());

                return openCommand;
            }
        }

        private void Open()
        {
            docReference.Launch();
        }

        /// <summary>
        /// The command's can-execute test, which reads FileExists from the model on each call.
        /// </summary>
        public bool CanOpen()
        {
            return docReference.FileExists;
        }

        #endregion
    }
}
