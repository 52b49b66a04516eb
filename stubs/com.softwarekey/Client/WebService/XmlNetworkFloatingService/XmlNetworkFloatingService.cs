// Stand-in for com.softwarekey (SoftwareKey licence client): the client of the network floating licence web service; it reaches no server.
namespace com.softwarekey.Client.WebService.XmlNetworkFloatingService
{
    /// <summary>
    /// The web service client that network session calls go through. There is no licence service
    /// here, so the session calls that take it fail without using it.
    /// </summary>
    public class XmlNetworkFloatingService
    {
    }
}
