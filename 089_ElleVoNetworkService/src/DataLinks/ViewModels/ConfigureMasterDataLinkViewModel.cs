/*
 * Exposes a master data link to a configuration view. The enabled flag is read and written
 * straight through to the link, and a cached command asks the link to update at once.
 */
namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    using System.Windows.Input;

    using ElleVo.Common.Commands;
    using ElleVo.Common.ViewModel;
    using ElleVo.NetworkService.DataLinks.Models;

    public class ConfigureMasterDataLinkViewModel : BindableObject
    {
        /// <summary>
        /// Protected so that derived configure view models can cast it to their more specific link
        /// types.
        /// </summary>
        protected readonly IMasterDataLink dataLink;
        private RelayCommand updateNowCommand;

        public ConfigureMasterDataLinkViewModel(IMasterDataLink dataLink)
        {
            this.dataLink = dataLink;
        }

        public IMasterDataLink DataLink => this.dataLink;

        public bool IsEnabled
        {
            get => this.dataLink.IsEnabled;
            set
            {
                // Writes only when the value differs; no change notification is raised from here.
                if (value != this.dataLink.IsEnabled)
                {
                    this.dataLink.IsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Built on first access and then reused, and it can always execute.
        /// </summary>
        public ICommand UpdateNowCommand =>
            this.updateNowCommand ??
            (this.updateNowCommand = new RelayCommand(
                param => this.dataLink.UpdateNow(),
                param => true));
    }
}
