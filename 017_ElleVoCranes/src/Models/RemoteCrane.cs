/*
 * Crane connection for a crane that is not local. The constructor sets isLocal to false and
 * installs a remote view model factory. Its serialization type name is "RemoteCrane", and its
 * network service client is a CraneNetworkSubscriber built from this connection and the web
 * controller.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Cranes.NetworkServices;
using ElleVo.Cranes.ViewModels;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Cranes.Models
{
    /// <summary>
    /// Represents a remote crane.
    /// </summary>
    internal class RemoteCrane : CraneConnection
    {
        /// <summary>
        /// The value returned by GetSerializationTypeName, kept in a constant so other code in the
        /// assembly can use the same name.
        /// </summary>
        internal const string SerializationTypeName = "RemoteCrane";

        public RemoteCrane(Crane crane) : base(crane)
        {
            isLocal = false;
            connectionViewModelFactory = new RemoteCraneViewModelFactory(this);
        }

        #region Overrides

        internal override string GetSerializationTypeName() =>
            SerializationTypeName;

        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController) =>
            new CraneNetworkSubscriber(this, webController);

        #endregion
    }
}
