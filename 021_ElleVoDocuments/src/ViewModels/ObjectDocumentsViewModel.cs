/*
 * Dialog that lists the documents and change logs recorded for one object, looked up by the
 * object's Guid. It loads both lists on activation and reloads them whenever the document service
 * raises Updated while the screen is active. Editing opens EditReferenceViewModel for the selected
 * log and is allowed only for administrators. Adding opens AddDocumentViewModel, and removing
 * deletes the selected change log after a confirmation. The screen has no edits of its own to
 * save.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Documents.Models;
using ElleVo.Framework.ViewModels;
using Microsoft.Win32;

namespace ElleVo.Documents.ViewModels
{
    public sealed class ObjectDocumentsViewModel : SaveableScreen, IAddRemoveAsync
    {
        private readonly IUniqueName objectReference;
        private readonly IDocumentService service;
        private readonly string relativeFolder;
        private ChangeLogReferenceViewModel selectedChangeLog;
        private string errorMessage;
        private RelayCommand editSelectedItemCommand;


        public ObjectDocumentsViewModel(IDocumentService service, IUniqueName objectReference, string relativeFolder)
            : base(DialogButtons.OK | DialogButtons.Cancel)
        {
            this.service = service;
            this.objectReference = objectReference;
            this.relativeFolder = relativeFolder;
            References = new BindableCollection<DocReferenceViewModel>();
            ChangeLogs = new BindableCollection<ChangeLogReferenceViewModel>();
            DisplayName = objectReference.Name + " Documents";
            AddRemoveButtonsViewModel =
                new AddRemoveButtonsAsyncViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
        }

        /// <summary>
        /// Subscribes after the first load, and OnDeactivate unsubscribes, so the service holds no
        /// handler for an inactive screen.
        /// </summary>
        protected override async void OnActivate() {
            base.OnActivate();
            await LoadData();
            service.Updated += OnUpdated;
        }

        protected override void OnDeactivate(bool close) {
            base.OnDeactivate(close);
            service.Updated -= OnUpdated;
        }

        /// <summary>
        /// async void handler; LoadData reports its exceptions through ErrorMessage instead of
        /// throwing.
        /// </summary>
        private async void OnUpdated(object sender, EventArgs e) {
            await LoadData();
        }

        public BindableCollection<DocReferenceViewModel> References { get; set; }
        public BindableCollection<ChangeLogReferenceViewModel> ChangeLogs { get; set; }

        public ChangeLogReferenceViewModel SelectedChangeLog
        {
            get => selectedChangeLog;
            set
            {
                selectedChangeLog = value;
                NotifyOfPropertyChange("SelectedChangeLog");
            }
        }

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                NotifyOfPropertyChange("ErrorMessage");
            }
        }

        private async Task LoadData() {
            ErrorMessage = null;
            // A failure in either list stops the load and shows the message, and a document list
            // already reloaded stays in place.
            try {
                await LoadDocuments();
                await LoadChangeLogs();
            } catch (Exception e) {
                ErrorMessage = e.Message;
            }
        }

        private async Task LoadDocuments()
        {
            var results = await service.GetDocReferencesAsync(objectReference.Id);
            References.Clear();
            References.AddRange(results.Select(s=>new DocReferenceViewModel(s)));
        }

        private async Task LoadChangeLogs()
        {
            // Tags are fetched with one service call per log, in sequence.
            var logs = await service.GetChangeLogsAsync(objectReference.Id);
            ChangeLogs.Clear();
            // ChangeLogs is cleared before the loop, so a failure partway leaves only the logs
            // added so far.
            foreach (var log in logs)
            {
                var tags = await service.GetTagsAsync(log.Id);
                ChangeLogs.Add(new ChangeLogReferenceViewModel(log, tags));
            }
            
        }

        
        public System.Windows.Input.ICommand EditSelectedItemCommand {
            get
            {
                if (editSelectedItemCommand == null)
                {
                    editSelectedItemCommand = new RelayCommand(
                        param => EditSelectedItem(),
                        param => CanEditSelectedItem()
                    );
                }
                return editSelectedItemCommand;
            }
        }

        private void EditSelectedItem() {
            // The dialog gets the log's id and this screen's relative folder. With the
            // DocumentService shown, a save that replaces the document raises Updated through
            // AddDocReferenceAsync, which reloads this list.
            DialogHelper.ShowDialog(new EditReferenceViewModel(SelectedChangeLog.Id, service, relativeFolder));
        }

        public bool CanEditSelectedItem() {
            // Needs both a selection and Security.IsAdministrator, whereas CanRemove needs only a
            // selection.
            return SelectedChangeLog != null && Security.IsAdministrator;
        }

        public override bool HasChanges() => false;

        public override void SaveChanges() {}

        public override void RevertChanges() {}

        public System.Threading.Tasks.Task AddAsync()
        {
            var referenceVm = new AddDocumentViewModel(service, objectReference, relativeFolder);
            // The dialog is shown only when the new view model reports HasSource, and the method
            // completes synchronously either way.
            if (referenceVm.HasSource)
                DialogHelper.ShowDialog(referenceVm);
            return Task.CompletedTask;
        }

        public bool CanRemove() {
            return SelectedChangeLog != null;
        }

        public async System.Threading.Tasks.Task RemoveAsync() {
            if (!ConfirmRemove(SelectedChangeLog))
                return;
            await RemoveAsync(SelectedChangeLog);
        }

        private async Task RemoveAsync(ChangeLogReferenceViewModel toRemove) {
            // Deletes only the change log. This view model does not reload itself afterward and
            // relies on the service's Updated event.
            await service.DeleteChangeLogAsync(toRemove.Id);
        }

        private bool ConfirmRemove(ChangeLogReferenceViewModel toRemove)
        {
            return MessageBox.Show($"This will remove the document reference for {toRemove.DocumentName}. Do you wish to proceed?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                   MessageBoxResult.Yes;
        }

        public bool CanAdd() {
            return true;
        }

        public AddRemoveButtonsAsyncViewModel AddRemoveButtonsViewModel { get; set; }
    }
}
