/*
 * Edits a list of ImageSourceConfig entries owned by the caller, shown under the title "Images".
 * The constructor builds one list of frame-source view models, starting with a FrameSourceNone
 * entry, and wraps each config item with that same list so every row offers the same choices. Add
 * and Remove keep the caller's list and Items in step. CanAdd and CanRemove both require
 * Security.IsSupervisor.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.VideoCommon;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class ImageSourcesConfigViewModel : Screen, IAddRemove
    {
        /// <summary>
        /// This is the caller's own list. Add and Remove change it directly, so the caller sees the
        /// edits at once.
        /// </summary>
        private readonly List<ImageSourceConfig> configItems;
        private readonly BindableCollection<FrameSourceViewModel> frameSourceViewModels;
        private ImageSourceConfigViewModel selectedItem;

        public ImageSourcesConfigViewModel(List<ImageSourceConfig> configItems, IEnumerable<IFrameSource> frameSources)
        {
            DisplayName = "Images";

            this.configItems = configItems;
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);

            // The None entry goes in first, so it is the first choice in every row's source list.
            frameSourceViewModels = new BindableCollection<FrameSourceViewModel>
            {
                new FrameSourceViewModel(new FrameSourceNone())
            };

            frameSourceViewModels.AddRange(frameSources.Select(i => new FrameSourceViewModel(i)));

            Items = new BindableCollection<ImageSourceConfigViewModel>();
            Items.AddRange(configItems.Select(s => new ImageSourceConfigViewModel(s, frameSourceViewModels)));
        }


        public BindableCollection<ImageSourceConfigViewModel> Items { get; set; }

        public ImageSourceConfigViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanRemove()
        {
            return SelectedItem != null && Security.IsSupervisor;
        }

        public void Remove()
        {
            // Assumes an item is selected. CanRemove's null check is what covers that case.
            configItems.Remove(SelectedItem.Model);
            Items.Remove(SelectedItem);
        }

        public bool CanAdd()
        {
            return Security.IsSupervisor;
        }

        public void Add()
        {
            var newItem = new ImageSourceConfig();
            configItems.Add(newItem);
            Items.Add(new ImageSourceConfigViewModel(newItem, frameSourceViewModels));
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }
    }
}
