/*
 * Dialog view model for editing one change log and the document it references. On activation it
 * loads all tags first, then the change log with its document and object, and copies the model
 * values into bindable properties; HasChanges compares those properties with the loaded models.
 * Saving never updates rows in place. A changed document replaces both the document reference and
 * its log with new rows, while a change limited to log fields replaces only the log; the new log
 * id is then reloaded.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Documents.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Documents.ViewModels
{
    public class EditReferenceViewModel : SaveableScreen
    {
        private readonly IDocumentService documentService;
        /// <summary>
        /// Starts as the id passed in and is moved to the replacement log's id after each save, so
        /// LoadData reloads the new record.
        /// </summary>
        private int changeLogId;
        private ChangeLog changeLog;
        private ObjectReference objectReference;
        private DocReference docReference;
        private string errorMessage;
        private string sourceFilePath;
        private bool isPdf;
        private int pdfPageNumber;
        private string userName;
        private string isChecked;
        private string description;
        private RelayCommand browseFileCommand;

        public EditReferenceViewModel(int changeLogId, IDocumentService documentService, string relativeFolder, 
            DialogButtons buttons = DialogButtons.OK | DialogButtons.Cancel)
            : base(buttons)
        {
            DisplayName = "Edit Document Records";
            this.changeLogId = changeLogId;
            this.documentService = documentService;
            RelativeFolder = relativeFolder;
            AvailableTags = new BindableCollection<TagViewModel>();
            SelectedTags = new BindableCollection<TagViewModel>();
        }

        /// <summary>
        /// async void: LoadData catches its own exceptions and reports them through ErrorMessage.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();
            await LoadData();
        }

        private async Task LoadData() {
            ErrorMessage = null;
            try {
                // Tags must load first because LoadReferences maps the log's tag ids onto
                // AvailableTags, which would otherwise still be empty.
                await LoadTags();
                await LoadReferences();
            } catch (Exception e) {
                ErrorMessage = e.Message;
            }
        }

        private async Task LoadReferences()
        {
            changeLog = await documentService.GetChangeLogAsync(changeLogId);
            // DocReference, ObjectReference and ChangeTags are read from the returned log without
            // further queries, so the service call has to return them populated.
            docReference = changeLog.DocReference;
            objectReference = changeLog.ObjectReference;

            SelectedTags.Clear();
            SelectedTags.AddRange(GetFromAvailable(changeLog.ChangeTags.Select(s=>s.TagId)));

            // RevertChanges copies the just-loaded models into the bindable properties, so it also
            // serves as the initial fill.
            RevertChanges();
        }
        
        private async Task LoadTags()
        {
            var tags = await documentService.GetTagsAsync();
            AvailableTags.Clear();
            AvailableTags.AddRange(tags.Select(t => new TagViewModel(t)));
        }

        /// <summary>
        /// Keeps the order of tagIds and drops ids that have no matching available tag. For ids {3,
        /// 9} with only tag 3 loaded, the result is just tag 3.
        /// </summary>
        private IEnumerable<TagViewModel> GetFromAvailable(IEnumerable<int> tagIds) => tagIds.Select(q => AvailableTags.FirstOrDefault(s => s.Id == q)).Where(t => t != null);


        public BindableCollection<TagViewModel> AvailableTags { get; set; }
        public BindableCollection<TagViewModel> SelectedTags { get; set; }

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                NotifyOfPropertyChange("ErrorMessage");
            }
        }

        public bool CanEdit => true;

        /// <summary>
        /// Not bound to the view; kept beside SourceFilePath because DocReferenceHasChanges and the
        /// save compare and store the file name separately.
        /// </summary>
        private string SourceFileName { get; set; }

        public string SourceFilePath
        {
            get => sourceFilePath;
            private set
            {
                sourceFilePath = value;
                NotifyOfPropertyChange("SourceFilePath");
            }
        }

        public string Category { get; set; }
        public string RelativeFolder { get;  }

        public bool IsPdf
        {
            get => isPdf;
            set
            {
                isPdf = value;
                NotifyOfPropertyChange("IsPdf");
            }
        }

        public int PdfPageNumber
        {
            get => pdfPageNumber;
            set
            {
                pdfPageNumber = value;
                NotifyOfPropertyChange("PdfPageNumber");
            }
        }

        public string UserName
        {
            get => userName;
            set
            {
                userName = value;
                NotifyOfPropertyChange("UserName");
            }
        }

        public string Checked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                NotifyOfPropertyChange("Checked");
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                NotifyOfPropertyChange("Description");
            }
        }

        public System.Windows.Input.ICommand BrowseFileCommand
        {
            get
            {
                if (browseFileCommand == null)
                {
                    browseFileCommand = new RelayCommand(
                        param => BrowseFile(),
                        param => CanBrowseFile()
                    );
                }
                return browseFileCommand;
            }
        }

        private void BrowseFile()
        {
            SelectDocument();
        }

        public bool CanBrowseFile()
        {
            return true;
        }

        /// <summary>
        /// A cancelled dialog or a missing file leaves the current selection unchanged. Choosing a
        /// different file changes SourceFilePath, which makes DocReferenceHasChanges true.
        /// </summary>
        private void SelectDocument()
        {
            var res = new OpenFileDialog();
            if (res.ShowDialog().GetValueOrDefault() && File.Exists(res.FileName))
            {
                SourceFilePath = res.FileName;
                SourceFileName = Path.GetFileName(SourceFilePath);
                IsPdf = Path.GetExtension(SourceFilePath).ToLowerInvariant().Trim("*.".ToCharArray()) == "pdf";
            }
        }

        public override bool HasChanges()
        {
            return DocReferenceHasChanges() || ChangeLogHasChanges();
        }

        private bool ChangeLogHasChanges()
        {
            if (changeLog == null)
                return false;
            if (changeLog.CheckedBy != Checked)
                return true;
            if (changeLog.Operator != UserName)
                return true;
            if (changeLog.Description != Description)
                return true;
            // Tag ids are sorted on both sides, so order does not matter but counts do: ids {2, 5}
            // match stored tags {5, 2}, while {2, 2, 5} would not.
            if (!(SelectedTags.Select(s=>s.Id).OrderBy(s=>s).SequenceEqual(changeLog.ChangeTags.Select(s=>s.TagId).OrderBy(t=>t))))
                return true;

            return false;
        }

        private bool DocReferenceHasChanges()
        {
            if (docReference == null)
                return false;
            if (docReference.Category != Category)
                return true;
            // A null stored page counts as 0, as in UpdateFromDocReferenceModel, so an untouched
            // reference without a page number does not register as changed.
            if ((docReference.PdfPageNumber ?? 0) != PdfPageNumber)
                return true;
            // Compares against the full path because SourceFilePath is filled from GetFullPath, or
            // replaced by the absolute path of a browsed file.
            if (docReference.GetFullPath() != SourceFilePath)
                return true;
            return docReference.Name != SourceFileName;
        }

        /// <summary>
        /// The document is checked first because replacing it also recreates the log with the
        /// current log fields and tags, which makes the log-only branch unnecessary. LoadData then
        /// reloads through the updated changeLogId.
        /// </summary>
        public override async void SaveChanges()
        {
            if (DocReferenceHasChanges()) {
                await ReplaceDocReferenceInDbAsync();
            } else if (ChangeLogHasChanges()) {
                await ReplaceChangeLogOnlyAsync();
            }

            await LoadData();
        }

        public override void RevertChanges()
        {
            UpdateFromDocReferenceModel();
            UpdateFromChangeLogModel();
        }

        private void UpdateFromDocReferenceModel()
        {
            if (docReference == null)
                return;
            Category = docReference.Category;
            PdfPageNumber = docReference.PdfPageNumber ?? 0;
            SourceFilePath = docReference.GetFullPath();
            SourceFileName = docReference.Name;
            // Same extension test as DocReference.IsPdf: ".PDF" gives "pdf" after lowering and
            // trimming '*' and '.'.
            IsPdf = Path.GetExtension(SourceFilePath).ToLowerInvariant().Trim("*.".ToCharArray()) == "pdf";
        }

        private void UpdateFromChangeLogModel()
        {
            if (changeLog == null)
                return;
            Checked = changeLog.CheckedBy;
            UserName = changeLog.Operator;
            Description = changeLog.Description;
            SelectedTags.Clear();
            SelectedTags.AddRange(GetFromAvailable(changeLog.ChangeTags.Select(s=>s.TagId)));
        }

        /// <summary>
        /// Deletes the old reference and log before adding replacements. Any exception is shown in
        /// a message box and leaves changeLogId at its previous value.
        /// </summary>
        private async Task ReplaceDocReferenceInDbAsync()
        {
            try
            {
                var objectId = objectReference.Id;
                await documentService.DeleteDocReferenceAsync(docReference.Id);
                await documentService.DeleteChangeLogAsync(changeLog.Id);
                // The file is copied only when the name changed, and AddFileAsync keeps an
                // existing file of the same name in the store rather than overwriting it.
                if (docReference.Name != SourceFileName)
                    await documentService.AddFileAsync(SourceFilePath, RelativeFolder);
                // For RelativeFolder "Plans" and file "a.pdf", the stored RelativePath is
                // "Plans\a.pdf", which resolves under DocumentStoreLocation.
                var relativePath = Path.Combine(RelativeFolder, SourceFileName);
                // Uses the overload that takes the existing object's database id. The page number
                // goes in as a plain int, so a reference saved here stores 0 rather than null when
                // no page was set.
                var newDocId = await documentService.AddDocReferenceAsync(new DocReference {
                    AddedTimeUtc = TimeController.UtcNow,
                    Category = Category,
                    PdfPageNumber = pdfPageNumber,
                    Name = SourceFileName,
                    RelativePath = relativePath
                }, objectId, UserName, Checked, Description ?? string.Empty, SelectedTags.Select(s=>s.Id));
                // The new log that AddDocReferenceAsync created is found again through the new
                // document id.
                var logId = await documentService.GetChangeLogIdAsync(newDocId);
                changeLogId = logId;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Replaces only the log and keeps its document and object ids; the id returned by
        /// AddChangeLogAsync becomes the one reloaded next.
        /// </summary>
        private async Task ReplaceChangeLogOnlyAsync()
        {
            try
            {
                await documentService.DeleteChangeLogAsync(changeLog.Id);
                var res = await documentService.AddChangeLogAsync(new ChangeLog {
                    CheckedBy = Checked,
                    Description = Description,
                    DocReferenceId = changeLog.DocReferenceId,
                    ObjectReferenceId = changeLog.ObjectReferenceId,
                    Operator = UserName,
                    TimeStamp = TimeController.UtcNow
                }, SelectedTags.Select(s=>s.Id));
                changeLogId = res;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
