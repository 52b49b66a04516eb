/*
 * Shows every change-log entry as a read-only list. DocumentsViewModel fetches all logs, queries
 * each log's tags one at a time, and wraps each log with its tags in ChangeLogReferenceViewModel.
 * That wrapper turns nullable fields into display text and offers a command to open the linked
 * file. The list reloads whenever the service reports an update while the screen is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Documents.Models;
using ElleVo.Framework;

namespace ElleVo.Documents.ViewModels
{
	public class ChangeLogReferenceViewModel : Screen
	{
		private readonly ChangeLog log;

		public ChangeLogReferenceViewModel(ChangeLog log, IEnumerable<Tag> selectedTags)
		{
			this.log = log;

			var tagBuilder = new StringBuilder();
			foreach (var tag in selectedTags)
			{
				// Example: tags A and B build "A,B,", and trimming the trailing comma gives "A,B";
				// with no tags the result is an empty string.
				tagBuilder.Append(tag.Name + ",");
			}
			Tags = tagBuilder.ToString().TrimEnd(',');
		}

		public int Id => log.Id;

		/// <summary>
		/// The stored time is marked as UTC before formatting, without shifting its value.
		/// </summary>
		public string TimeStamp => DateTime.SpecifyKind(log.TimeStamp, DateTimeKind.Utc).ToUserString();
		public string Operator => log.Operator;
		public string CheckedBy => log.CheckedBy;
		public string Description => log.Description;

		public string Category => log.DocReference?.Category;

		public string Tags { get; set;}

		/// <summary>
		/// A missing owner or page number is shown as "--".
		/// </summary>
		public string ObjectName => log.ObjectReference != null ? log.ObjectReference.Name : "--";
		public string ObjectDescription => log.ObjectReference != null ? log.ObjectReference.Description : "--";

		public string PageNumber => log.DocReference != null ? (log.DocReference.PdfPageNumber.HasValue ? log.DocReference.PdfPageNumber.Value.ToString() : "--") : "--";
		/// <summary>
		/// Example: "plan.pdf" with page 3 reads "plan.pdf (Page 3)"; without a document reference
		/// the name is empty.
		/// </summary>
		public string DocumentName => log.DocReference != null ? log.DocReference.Name + (log.DocReference.PdfPageNumber.HasValue ? $" (Page {log.DocReference.PdfPageNumber.Value})" : String.Empty) : String.Empty;


		#region Commands
		RelayCommand openCommand;

		public ICommand OpenCommand
		{
			get
			{
				if (openCommand == null)
					openCommand = new RelayCommand(param => this.Open(), param => this.CanOpen());

				return openCommand;
			}
		}

		private void Open()
		{
			log.DocReference.Launch();
        }
        /// <summary>
        /// Open uses DocReference without checks, so it relies on this predicate to keep the
        /// command disabled when there is no reference or its file is missing.
        /// </summary>
        public bool CanOpen()
        {
            return log.DocReference != null && log.DocReference.FileExists;
        }
		#endregion
	}

	public class DocumentsViewModel : SaveableScreen
	{
		private readonly IDocumentService service;

        private string errorMessage;

        public DocumentsViewModel(IDocumentService service) : base(DialogButtons.OkCancel)
        {
			this.service = service;
			References = new BindableCollection<ChangeLogReferenceViewModel>();

			DisplayName = "All Document References";
        }

		protected override async void OnActivate()
		{
			base.OnActivate();

			await LoadData();

            // Subscribed after the first load, and removed on deactivation so an inactive screen
            // stops reloading.
            service.Updated += OnUpdated;
        }
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            service.Updated -= OnUpdated;
        }

        private async void OnUpdated(object sender, EventArgs e)
        {
            await LoadData();
        }

		public BindableCollection<ChangeLogReferenceViewModel> References { get; set; }

        public string ErrorMessage
		{
			get { return errorMessage; }
			set { errorMessage = value; NotifyOfPropertyChange(nameof(ErrorMessage)); }
		}


		#region Load data
		private async Task LoadData()
		{
            ErrorMessage = null;

			try
			{
				await LoadDocuments();
			}
			catch(Exception e)
			{
				ErrorMessage = e.Message;
			}
		}

		private async Task LoadDocuments()
		{
			var logs = await service.GetChangeLogsAsync();

			// Cleared before loading, so if a tag query fails partway the list keeps only the logs
			// added so far.
			References.Clear();

            foreach (var log in logs)
            {
                // One tag query per log, awaited in sequence, so load time grows with the number
                // of logs.
                var tags = await 	service.GetTagsAsync(log.Id);

                References.Add(new ChangeLogReferenceViewModel(log, tags));
            }
        }
        #endregion

		/// <summary>
		/// Nothing here is editable, so this reports no changes and saving and reverting do
		/// nothing.
		/// </summary>
		public override bool HasChanges()
		{
			return false;
		}
		public override void SaveChanges()
		{
		}
        public override void RevertChanges()
        {
        }
    }
    }
