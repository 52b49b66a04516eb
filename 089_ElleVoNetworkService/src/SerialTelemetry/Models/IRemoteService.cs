/*
 * A remote service is a data link, a unique name, an XML-serializable object and a message handler
 * that creates its own saveable screen, and a factory creates such services.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
    public interface IRemoteService : IDataLink, IUniqueName, IXSerializable, IMessageHandler
    {
        SaveableScreen CreateViewModel();
    }

    public interface IRemoteServiceFactory
    {
        IRemoteService CreateService();
    }
}
