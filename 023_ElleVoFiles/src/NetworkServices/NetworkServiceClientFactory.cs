/*
 * MEF exports this factory as INetworkServiceClientFactory and injects the FileLibrary through the
 * importing constructor. Each CreateNetworkServiceClient call builds a new
 * FilesNetworkServiceClient that pairs the shared library with the given controller.
 */
using ElleVo.NetworkService.Models;
using System.ComponentModel.Composition;

namespace ElleVo.Files.NetworkServices
{
    [Export(typeof(INetworkServiceClientFactory))]
    class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        private FileLibrary _fileLibrary;

        [ImportingConstructor]
        public NetworkServiceClientFactory(FileLibrary fileLibrary)
        {
            _fileLibrary = fileLibrary;
        }

        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
        {
            return new FilesNetworkServiceClient(_fileLibrary, networkDataService);
        }
    }
}
