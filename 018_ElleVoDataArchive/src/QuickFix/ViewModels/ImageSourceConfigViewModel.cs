/*
 * Binds one ImageSourceConfig to a frame-source list shared with other rows. Name writes straight
 * to the model, and SelectedItem maps the chosen source to the model's ImageSourceId. The
 * constructor restores the selection by matching that id and leaves it null when no source
 * matches.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.VideoCommon;
using ElleVo.DataArchive.QuickFix.Models;
using ElleVo.Framework;
using ElleVo.Framework.Views;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class ImageSourceConfigViewModel : PropertyChangedBase
    {
        private readonly ImageSourceConfig model;
        private FrameSourceViewModel selectedItem;

        public ImageSourceConfigViewModel(ImageSourceConfig model, IObservableCollection<FrameSourceViewModel> frameSources)
        {
            this.model = model;
            FrameSources = frameSources;

            selectedItem = frameSources.FirstOrDefault(i => i.Id == model.ImageSourceId);
        }

        public ImageSourceConfig Model => model;

        public string Name
        {
            get => model.Name;
            set
            {
                model.Name = value;
                NotifyOfPropertyChange();
            }
        }

        public IObservableCollection<FrameSourceViewModel> FrameSources { get; }

        public FrameSourceViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                // A null selection stores Guid.Empty. SelectedItemName is derived from
                // SelectedItem, so it is raised too, or the view would keep showing the old name.
                model.ImageSourceId = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(SelectedItemName));
            }
        }

        public string SelectedItemName => SelectedItem?.Name;
    }
}
