using ElleVo.Framework;
using ElleVo.Video.Models;

namespace ElleVo.Video.ViewModels
{
    /// <summary>
    /// View model for hyperbox detail definition
    /// Provides a selecting string override for databinding purposes.
    /// </summary>
    class HyperboxListingViewModel : SaveableScreen
    {
        /// <summary>
        /// Construct from listing
        /// </summary>
        public HyperboxListingViewModel(HyperboxListing listing) : base(DialogButtons.OkCancel)
        {
            Model = listing;
            local = new HyperboxListing(listing);
        }

        /// <summary>
        /// Model on which this viewmodel is based (parent)
        /// </summary>
        public HyperboxListing Model { get; }

        /// <summary>
        /// Name of this configuration
        /// </summary>
        public string Name
        {
            get => local.Name;
            set
            {
                local.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }
        
        /// <summary>
        /// Description of this configuration
        /// </summary>
        public string Description
        {
            get => local.Description;
            set
            {
                local.Description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        /// <summary>
        /// Uri of this configuration
        /// </summary>
        public string Uri
        {
            get => local.Uri;
            set
            {
                local.Uri = value;
                NotifyOfPropertyChange(nameof(Uri));
            }
        }

        /// <summary>
        /// Selecting name displays parameterized name (name + uri).
        /// </summary>
        public string SelectingName => Name + " (" + Uri + ")";

        public override bool HasChanges()
        {
            return !Model.Equals(local);
        }

        public override void SaveChanges()
        {
            Model.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(Model);
            // Refresh re-reads every bound property after the copy is restored.
            Refresh();
        }

        private readonly HyperboxListing local;
    }
}
