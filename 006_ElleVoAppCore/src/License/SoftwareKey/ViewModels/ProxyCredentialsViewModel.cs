/*
 * Backs a dialog where the user enters a proxy user name and password for a given proxy address.
 * Each setter raises a change notification only when the value really changes. OK closes with a
 * true result and Cancel with false, and the caller then reads Credentials.
 */
namespace ElleVo.AppCore.License.SoftwareKey.ViewModels
{
    using System.Net;

    using Caliburn.Micro;

    internal sealed class ProxyCredentialsViewModel : Screen
    {
        private string proxyUserName;

        private string proxyPassword;

        private string proxyAddress;

        public ProxyCredentialsViewModel(string proxyAddress)
        {
            this.DisplayName = "Configure Proxy";
            // Set on the field, so no change notification fires during construction.
            this.proxyAddress = proxyAddress;
        }

        public string ProxyUserName
        {
            get
            {
                return this.proxyUserName;
            }

            set
            {
                if (this.proxyUserName == value)
                {
                    return;
                }

                this.proxyUserName = value;
                this.NotifyOfPropertyChange("ProxyUserName");
            }
        }

        public string ProxyPassword
        {
            get
            {
                return this.proxyPassword;
            }
            set
            {
                if (this.proxyPassword == value)
                {
                    return;
                }

                this.proxyPassword = value;
                this.NotifyOfPropertyChange("ProxyPassword");
            }
        }

        public string ProxyAddress
        {
            get
            {
                return this.proxyAddress;
            }
            set
            {
                if (this.proxyAddress == value)
                {
                    return;
                }

                this.proxyAddress = value;
                this.NotifyOfPropertyChange("ProxyAddress");
            }
        }

        /// <summary>
        /// Builds a new NetworkCredential from the current user name and password on every read;
        /// the proxy address is not part of it.
        /// </summary>
        public NetworkCredential Credentials { get { return new NetworkCredential(this.ProxyUserName, this.ProxyPassword); } }

        public void OK()
        {
            this.TryClose(true);
        }

        /// <summary>
        /// The false result lets the caller tell a cancel from OK.
        /// </summary>
        public void Cancel()
        {
            this.TryClose(false);
        }
    }
}
