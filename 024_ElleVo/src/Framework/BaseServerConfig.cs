using System;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;

namespace ElleVo.Framework
{
    /// <summary>
    /// UI enum which represents the current binding types supported
    /// </summary>
    public enum WCFBindingType
    {
        BasicHttpBinding,
        WSHttpBinding,
        WSDualHttpBinding,
        NetTcpBinding,
        NetNamedPipeBinding,
    }

    internal static class Extensions
    {
        /// <summary>
        /// Maps a binding type to its URI scheme for CreateServiceEndpoint. All three HTTP bindings
        /// share the http scheme, and a value outside the enum throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ToScheme(this WCFBindingType wcfBindingType)
        {
            switch (wcfBindingType)
            {
                case WCFBindingType.BasicHttpBinding:
                case WCFBindingType.WSHttpBinding:
                case WCFBindingType.WSDualHttpBinding:
                    return Uri.UriSchemeHttp;
                case WCFBindingType.NetTcpBinding: return Uri.UriSchemeNetTcp;
                case WCFBindingType.NetNamedPipeBinding: return Uri.UriSchemeNetPipe;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Represents a server configuration
    /// </summary>
    public class ServerConfig
    {
        /// <summary>
        /// Backing field for Host. It is written only when the setter accepts the value, so a
        /// rejected host leaves the previous one in place.
        /// </summary>
        private string host;

        /// <summary>
        /// Initializes a new instance of <see cref="ServerConfig"/>
        /// </summary>
        public ServerConfig()
        {
            // Defaults: disabled, net.tcp on localhost:4040, no security. Username and Password
            // stay null until set or loaded.
            IsEnabled = false;
            BindingType = WCFBindingType.NetTcpBinding;
            Host = "localhost";
            Port = 4040;
            IsSecurityEnabled = false;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ServerConfig"/>
        /// </summary>
        /// <param name="other"></param>
        public ServerConfig(ServerConfig other)
        {
            // The other instance must not be null. Host goes through its validating setter, so a
            // host the source never accepted stays null here.
            IsEnabled = other.IsEnabled;
            BindingType = other.BindingType;
            Host = other.Host;
            Port = other.Port;
            IsSecurityEnabled = other.IsSecurityEnabled;
            Username = other.Username;
            Password = other.Password;
        }

        /// <summary>
        /// Converts to a XElement
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public XElement ToXElement(XName name)
        {
            // These element names are the keys FromXElement reads back. Renaming one on either
            // side only leaves that property unchanged on load.
            return new XElement(name,
                new XElement("Enabled", IsEnabled),
                new XElement("BindingType", BindingType),
                new XElement("Host", Host),
                new XElement("Port", Port),
                new XElement("SecurityEnabled", IsSecurityEnabled),
                new XElement("Username", Username),
                new XElement("Password", Password)
                );
        }

        /// <summary>
        /// Converts from XElement
        /// </summary>
        /// <param name="element"></param>
        public void FromXElement(XElement element)
        {
            // A null element leaves every property as it is.
            if (element == null)
                return;
            IsEnabled = element.GetElementValue("Enabled", IsEnabled);
            BindingType = element.GetElementValue("BindingType", BindingType);
            // Runs through the Host setter, so a stored name that Uri.CheckHostName rejects does
            // not replace the current host.
            Host = element.GetElementValue("Host", Host);
            Port = element.GetElementValue("Port", Port);
            IsSecurityEnabled = element.GetElementValue("SecurityEnabled", IsSecurityEnabled);
            Username = element.GetElementValue("Username", Username);
            Password = element.GetElementValue("Password", Password);
        }

        /// <summary>
        /// Gets or sets the indication if the server is enabled
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the protocol binding type
        /// </summary>
        public WCFBindingType BindingType { get; set; }

        /// <summary>
        /// Gets or sets the host
        /// </summary>
        public string Host
        {
            get { return host; }
            set
            {
                if (Uri.CheckHostName(value) != UriHostNameType.Unknown)
                    host = value;
            }
        }

        /// <summary>
        /// Gets or sets the port
        /// </summary>
        public ushort Port { get; set; }

        /// <summary>
        /// Gets or sets if security is enabled
        /// </summary>
        public bool IsSecurityEnabled { get; set; }

        /// <summary>
        /// Gets or sets the username - used when security is enabled
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the password - used when security is enabled
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Creates the endpoint address for a specified service
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public EndpointAddress CreateServiceEndpoint(string service)
        {
            var path = Config.ProjectName + "/" + service;
            // ToScheme throws for a binding type outside the enum, so an invalid BindingType fails
            // here before any address is built.
            var uriBuilder = new UriBuilder(BindingType.ToScheme(), Host, Port, path);
            var endpointAddress = new EndpointAddress(uriBuilder.Uri);
            return endpointAddress;
        }

        /// <summary>
        /// Creates the binding configuration
        /// </summary>
        /// <param name="isStreamed">Optional false which indicates to create a streamed binding</param>
        /// <returns></returns>
        public Binding CreateBinding(bool isStreamed = false)
        {
            Binding binding = null;

            switch (BindingType)
            {
                case WCFBindingType.NetTcpBinding:
                    var netTcp = IsSecurityEnabled
                        ? new NetTcpBinding(SecurityMode.Transport)
                        : new NetTcpBinding(SecurityMode.None);
                    // Lifts the WCF size and reader-quota limits so large messages are not
                    // rejected by the default caps.
                    netTcp.MaxReceivedMessageSize = Int32.MaxValue;
                    netTcp.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
                    if (IsSecurityEnabled)
                    {
                        // Windows credentials pair with AddCredentials, which fills in the Windows
                        // client credential from Username and Password.
                        netTcp.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                        netTcp.Security.Transport.ProtectionLevel = ProtectionLevel.None;
                    }
                    // A short open timeout makes an unreachable server fail after 5 s. Sends and
                    // receives allow 30 s each.
                    netTcp.OpenTimeout = TimeSpan.FromSeconds(5);
                    netTcp.SendTimeout = TimeSpan.FromSeconds(30);
                    netTcp.ReceiveTimeout = TimeSpan.FromSeconds(30);
                    // Passing true switches to streamed transfer. Otherwise the binding keeps
                    // WCF's buffered default.
                    if (isStreamed) 
                        netTcp.TransferMode = TransferMode.Streamed;
                    binding = netTcp;
                    break;
                case WCFBindingType.BasicHttpBinding:
                case WCFBindingType.WSHttpBinding:
                case WCFBindingType.WSDualHttpBinding:
                case WCFBindingType.NetNamedPipeBinding:
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
            return binding;
        }

        /// <summary>
        /// Adds credentials to a client
        /// </summary>
        /// <typeparam name="TChannel"></typeparam>
        /// <param name="client"></param>
        /// <returns></returns>
        public ClientBase<TChannel> AddCredentials<TChannel>(ClientBase<TChannel> client) where TChannel : class
        {
            // Credentials are applied only when security is on, matching the binding built by
            // CreateBinding. The same client is returned for chaining.
            if (IsSecurityEnabled)
            {
                client.ClientCredentials.Windows.ClientCredential.UserName = Username;
                client.ClientCredentials.Windows.ClientCredential.Password = Password;
            }
            return client;
        }

        /// <summary>
        /// Adds credentials to a client
        /// </summary>
        /// <typeparam name="TChannel"></typeparam>
        /// <param name="factory"></param>
        /// <returns></returns>
        public ChannelFactory<TChannel> AddCredentials<TChannel>(ChannelFactory<TChannel> factory) where TChannel : class
        {
            // Same rule as the client overload. WCF reads factory credentials when it opens, so
            // call this before the first channel is created.
            if (IsSecurityEnabled)
            {
                factory.Credentials.Windows.ClientCredential.UserName = Username;
                factory.Credentials.Windows.ClientCredential.Password = Password;
            }
            return factory;
        }
    }
}
