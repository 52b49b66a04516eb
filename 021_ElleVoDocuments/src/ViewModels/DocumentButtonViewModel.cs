using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Documents.Models;
using ElleVo.Framework;

namespace ElleVo.Documents.ViewModels
{
    /// <summary>
    /// The documents button of a screen: opens the documents dialog of one object, the same
    /// dialog that the ribbon's Project Documents button opens for the project.
    /// </summary>
    public class DocumentButtonViewModel : PropertyChangedBase
    {
        private readonly IDocumentService service;
        private readonly IUniqueName objectReference;
        private readonly string relativeFolder;
        private RelayCommand showDocumentsCommand;

        public DocumentButtonViewModel(IDocumentService service, IUniqueName objectReference, string relativeFolder)
        {
            this.service = service;
            this.objectReference = objectReference;
            this.relativeFolder = relativeFolder;
        }

        public ICommand ShowDocumentsCommand
        {
            get
            {
                if (showDocumentsCommand == null)
                    showDocumentsCommand = new RelayCommand(param => this.ShowDocuments(), param => this.CanShowDocuments());

                return showDocumentsCommand;
            }
        }

        private void ShowDocuments()
        {
            DialogHelper.ShowDialog(new ObjectDocumentsViewModel(service, objectReference, relativeFolder));
        }

        /// <summary>
        /// Needs the document service and an object to file documents against.
        /// </summary>
        public bool CanShowDocuments()
        {
            return service != null && objectReference != null;
        }
    }
}
