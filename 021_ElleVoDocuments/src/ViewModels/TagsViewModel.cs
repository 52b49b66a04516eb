/*
 * Read-only dialog listing all tags, plus TagViewModel, the wrapper that both dialogs bind to. The
 * list is loaded on activation and rebuilt whenever the document service raises Updated while the
 * screen is active.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.Documents.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ElleVo.Documents.ViewModels
{

    public class TagsViewModel : SaveableScreen
    {
        private readonly IDocumentService service;
        private string errorMessage;
        
        public TagsViewModel(IDocumentService service)
            : base(DialogButtons.OK | DialogButtons.Cancel)
        {
            DisplayName = "Tags";
            this.service = service;
            Tags = new AddRangeObservableCollection<TagViewModel>();
        }

        protected override async void OnActivate() {
            base.OnActivate();
            // Subscribes before the first load, so an update that arrives during that load
            // triggers a second reload.
            service.Updated += OnUpdated;
            await LoadData();
        }

        protected override void OnDeactivate(bool close) {
            base.OnDeactivate(close);
            service.Updated -= OnUpdated;
        }

        private async void OnUpdated(object sender, EventArgs e) {
            await LoadData();
        }

        public AddRangeObservableCollection<TagViewModel> Tags { get; set; }

        public string ErrorMessage {
            get => errorMessage;
            set
            {
                errorMessage = value;
                NotifyOfPropertyChange("ErrorMessage");
            }
        }

        private async Task LoadData()
        {
            ErrorMessage = null;
            try
            {
                await LoadTags();
            } catch (Exception e) {
                ErrorMessage = e.Message;
            }
        }

        private async Task LoadTags()
        {
            var tags = await service.GetTagsAsync();
            // Reset runs through the application's dispatcher, so the bound collection is replaced
            // on the UI thread even when this method continues on another thread.
            Application.Current.Dispatcher.Invoke(() => {
                Tags.Reset(tags.Select(t => new TagViewModel(t)));
            });
        }

        /// <summary>
        /// Nothing here is editable, so there is never anything to save or revert.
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

    /// <summary>
    /// Exposes a tag's id, name and description as read-only properties. Equality compares only Id,
    /// so wrappers of two different Tag objects with the same id are equal.
    /// </summary>
    public class TagViewModel : IEquatable<TagViewModel>
    {
        private readonly Tag tag;

        public TagViewModel(Tag tag)
        {
            this.tag = tag;
        }

        public int Id => tag.Id;
        public string Name => tag.Name;
        public string Description => tag.Description;

        public bool Equals(TagViewModel other) {
            return other.Id == Id;
        }
    }
}
