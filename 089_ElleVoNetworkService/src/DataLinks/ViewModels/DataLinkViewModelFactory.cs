/*
 * Picks the status view model that matches a data link's runtime type.
 */
namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    using System;

    using ElleVo.NetworkService.DataLinks.Models;

    public static class DataLinkViewModelFactory
    {
        public static DataLinkViewModel Create(IDataLink dataLink)
        {
            // Cases are tried top to bottom and the first match wins. A ReliablePeriodicDataLink
            // is also accepted as a PeriodicDataLink, and a PeriodicDataLink as a
            // PublishingDataLink, so the more specific cases must stay above those.
            switch (dataLink)
            {
                case ReliablePeriodicDataLink link:
                    return new ReliablePeriodicDataLinkViewModel(link);
                case PeriodicDataLink link:
                    return new PeriodicDataLinkViewModel(link);
                case PublishingDataLink link:
                    return new PublishingDataLinkViewModel(link);
                case ReliableDataLink link:
                    return new ReliableDataLinkViewModel(link);
                case MasterDataLink link:
                    return new MasterDataLinkViewModel(link);
                case RemoteDataLink link:
                    return new RemoteDataLinkViewModel(link);
                default:
                    // Any other link type, or null, ends here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
