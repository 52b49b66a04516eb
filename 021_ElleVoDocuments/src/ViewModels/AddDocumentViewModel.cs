/*
 * Collects one new document for an owning object. The constructor immediately shows a file picker,
 * and while the screen is active it loads the available tags and refreshes them whenever the
 * service reports an update. Saving copies the chosen file into the target folder, then records a
 * reference with the user's metadata and selected tags. Validation depends only on the chosen file
 * existing, so a cancelled picker leaves nothing to save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Documents.Models;
using ElleVo.Framework;
using Microsoft.Win32;

namespace ElleVo.Documents.ViewModels
{
	public class AddDocumentViewModel : SaveableScreen
	{
		private IDocumentService service;
        /// <summary>
        /// Owner that the new reference is attached to when saving.
        /// </summary>
        private IUniqueName objectReference;
        /// <summary>
        /// Target folder passed to the service when copying the file; it is also combined with the
        /// file name to form the stored relative path.
        /// </summary>
        private string relativeFolder;

		private string sourceFilePath;
		private bool isPdf;
		private int pdfPageNumber;

		private string userName;
        private string isChecked;
        private string description;

		private string errorMessage;

		public AddDocumentViewModel(IDocumentService service, IUniqueName objectReference, string relativeFolder) : base(DialogButtons.OkCancel)
        {
			DisplayName = "Add Document";

            this.service = service;
            this.objectReference = objectReference;
            this.relativeFolder = relativeFolder;

			// Page defaults to 1 and is saved only when the chosen file is a PDF.
			PdfPageNumber = 1;

			UserName = "user";
			Checked = String.Empty;

			AvailableTags = new BindableCollection<TagViewModel>();
			SelectedTags = new BindableCollection<TagViewModel>();

			// The picker opens during construction, before the screen is shown. If it is
			// cancelled, SourceFilePath stays null and HasSource is false.
			SelectDocument();
        }

        protected override async void OnActivate()
		{
			base.OnActivate();

			// Tags load before subscribing, so an update raised during this first load does not
			// start a second load.
			await LoadData();

            service.Updated += OnUpdated;
        }
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            // Unsubscribing stops the service from reloading tags into an inactive or closed
            // screen.
            service.Updated -= OnUpdated;
        }

        private async void OnUpdated(object sender, EventArgs e)
        {
            await LoadData();
        }

		public bool CanEdit => false;

		private string SourceFileName { get; set;}
		public string SourceFilePath
		{
			get { return sourceFilePath; }
			private set {sourceFilePath = value; NotifyOfPropertyChange(nameof(SourceFilePath));}
		}
		public bool HasSource => sourceFilePath != null;

		public string Category { get; set;}
		public string RelativeFolder => relativeFolder;

		public bool IsPdf
		{
			get { return isPdf; }
			set {isPdf = value; NotifyOfPropertyChange(nameof(IsPdf));}
		}
		public int PdfPageNumber
		{
			get { return pdfPageNumber; }
			set {pdfPageNumber = value; NotifyOfPropertyChange(nameof(PdfPageNumber));}
		}

		public string UserName
		{
			get { return userName; }
			set {userName = value; NotifyOfPropertyChange(nameof(UserName));}
		}
		public string Checked
		{
			get { return isChecked; }
			set {isChecked = value; NotifyOfPropertyChange(nameof(Checked));}
		}
		public string Description
		{
			get { return description; }
			set {description = value; NotifyOfPropertyChange(nameof(Description));}
		}


		public BindableCollection<TagViewModel> AvailableTags { get; set; }
		public BindableCollection<TagViewModel> SelectedTags { get; set; }


        public string ErrorMessage
		{
			get { return errorMessage; }
			set { errorMessage = value; NotifyOfPropertyChange(nameof(ErrorMessage)); }
		}

		#region Actions
		private void SelectDocument()
		{
			var fileDialog = new OpenFileDialog();

			// Show open file dialog box
			if (fileDialog.ShowDialog() == true && File.Exists(fileDialog.FileName))
			{
				SourceFilePath = fileDialog.FileName;

				SourceFileName = Path.GetFileName(SourceFilePath);

				// Normalizes the extension before comparing: ".PDF" becomes ".pdf", and trimming
				// '*' and '.' from both ends leaves "pdf", which matches.
				IsPdf = Path.GetExtension(SourceFilePath).ToLowerInvariant().Trim("*.".ToCharArray()) == "pdf";
			}
        }
		#endregion

		#region Load data
		private async Task LoadData()
		{
            // Cleared first so a message from an earlier failed load does not remain after a
            // successful one.
            ErrorMessage = null;

			try
			{
				await LoadTags();
			}
			catch(Exception e)
			{
				// Load failures are shown through ErrorMessage rather than thrown, since the
				// callers are async void handlers.
				ErrorMessage = e.Message;
			}
		}

		private async Task LoadTags()
		{
			var tags = await service.GetTagsAsync();

			// Available tags are replaced wholesale, while SelectedTags is left untouched.
			AvailableTags.Clear();
			AvailableTags.AddRange(tags.Select(t => new TagViewModel(t)));
        }

		#endregion
		#region Save data
		public override bool IsValid()
		{
			// File.Exists returns false for a null path, so a cancelled picker makes the dialog
			// invalid.
			return File.Exists(this.SourceFilePath);
		}
		public override bool HasChanges()
		{
			// Always true, so only IsValid decides whether SaveChanges does any work.
			return true;
		}

		public override async void SaveChanges()
		{
			if (IsValid())
			{
				await AddFileReferenceAsync();
            }
        }

        private async Task AddFileReferenceAsync()
		{
            try
			{
				// The file is copied first; if this throws, no reference is recorded.
				await service.AddFileAsync(SourceFilePath, RelativeFolder);

				// Example: folder "Project" and file "plan.pdf" give "Project\plan.pdf" on
				// Windows.
				string relativePath = Path.Combine(RelativeFolder, SourceFileName);

				// The page number is null for non-PDF files, so a page entered for another file
				// type is discarded.
				var docReference = new DocReference
                {
                    AddedTimeUtc = TimeController.UtcNow,
					Category = Category,
					Name = SourceFileName,
					RelativePath = relativePath,
					PdfPageNumber = IsPdf ? PdfPageNumber : default(int?),
                };
				// Tags are passed by id only, and the owner, user name, checked-by text and
				// description go along with the reference.
				await service.AddDocReferenceAsync(docReference, objectReference, UserName, Checked, Description, SelectedTags.Select(s => s.Id));
			}
			catch(Exception e)
			{
				// A failure in either step is shown in a message box and swallowed, so the caller
				// cannot tell whether saving succeeded.
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
        }
        #endregion

        public override void RevertChanges()
        {
        }

    }
    }
