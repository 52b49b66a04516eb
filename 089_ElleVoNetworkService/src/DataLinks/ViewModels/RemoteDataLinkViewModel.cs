/*
 * Internal view model that adds nothing to DataLinkViewModel beyond requiring a RemoteDataLink.
 */
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    class RemoteDataLinkViewModel : DataLinkViewModel
    {
        public RemoteDataLinkViewModel(RemoteDataLink dataLink)
            : base(dataLink)
        {
        }
    }
}
