/*
 * Contract every connection meets: XML for saving, network and state, applying network
 * configuration, the local flag, and row-version tracking. It also exposes the data source,
 * guidance object, text item, view model factory and a network data link.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.Interfaces
{
    public interface IConnection : IUniqueName, ILoadable, IConfigChanged
    {
        XElement ToXElement(XName name);
        XElement ToNetworkXElement(XName name);
        XElement ToStateXElement(XName name);
        void ApplyNetworkConfiguration(XElement element);

        bool IsLocal { get; }
        bool IsUpdated { get; }
        string RowVersion { get; set; }
        DataSource DataSource { get; }
        GuidanceObject GuidanceObject { get; }
        BigTextView.Models.TextItem TextItem { get; }
        IConnectionViewModelFactory ConnectionViewModelFactory { get; }

        IDataLink CreateNetworkServiceClient(IWebServiceController networkService);
    }
}
