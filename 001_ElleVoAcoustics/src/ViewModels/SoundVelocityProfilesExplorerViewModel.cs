/*
 * Adds a "Sound Velocity" node to the explorer whose content is built at construction: a
 * SoundVelocityProfilesView bound to a SoundVelocityProfilesViewModel over the given service, with
 * Save and Cancel buttons. The view and its view model exist as soon as the node does, rather than
 * when it is opened.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.Views;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Acoustics.ViewModels
{
    public class SoundVelocityProfilesExplorerViewModel : ExplorerItemViewModel
    {
        private readonly ISoundVelocityProfileService soundVelocityProfileService;

        public SoundVelocityProfilesExplorerViewModel(ISoundVelocityProfileService soundVelocityProfileService) : base(false)
        {
            DisplayName = "Sound Velocity";
            Priority = 11;
            ImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/EditSettings.png"));
            this.soundVelocityProfileService = soundVelocityProfileService;
            Content =
                new SoundVelocityProfilesView
                {
                    DataContext = new SoundVelocityProfilesViewModel(soundVelocityProfileService, DialogButtons.Save | DialogButtons.Cancel)
                };
        }
    }
}
