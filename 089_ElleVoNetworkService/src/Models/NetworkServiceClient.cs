/*
 * Provides the base for network service clients that own a list of data links, save their enabled
 * flag and per-link settings as XML, and relay link changes through events. FromXElement keeps the
 * saved Links element, so a link that AddDataLink adds later still gets its settings, matched by
 * Id. Setting IsEnabled starts LoadAsync or UnloadAsync without waiting and shows any failure in a
 * message box. Id, Name and Description come from the wrapped IUniqueName. WebNetworkServiceClient
 * only adds a web service controller to this base.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.NetworkService.Models
{
    public abstract class NetworkServiceClient : INetworkServiceClient, IDataLinkProvider, IUniqueName
    {

        private readonly IUniqueName serviceUniqueId;

        private readonly List<IDataLink> dataLinks;

        private bool isEnabled;

        /// <summary>
        /// The Links element from the last FromXElement call; it stays null until then and is reset
        /// to null when a later element has no Links.
        /// </summary>
        private XElement dataLinksElement;

        protected NetworkServiceClient(IUniqueName item)
        {
            serviceUniqueId = item;
            isEnabled = true;

            dataLinks = new List<IDataLink>();
            CancellationToken = CancellationToken.None;
        }

        /// <summary>
        /// Produces, for example, an element with Enabled="true" holding a Links child with one
        /// Link per data link; Links is left out when there are none. It reads the overridable
        /// DataLinks property, so subclasses decide what gets saved.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            var result = new XElement(name, new XAttribute("Enabled", isEnabled));

            if (DataLinks.Any())
            {
                var linksElm = new XElement("Links");
                foreach (var dataLink in DataLinks)
                {
                    linksElm.Add(dataLink.ToXElement("Link"));
                }
                result.Add(linksElm);
            }
            return result;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null) return;
            // A missing Enabled attribute casts to null and keeps the current flag.
            isEnabled = (bool?)element.Attribute("Enabled") ?? isEnabled;

            dataLinksElement = element.Element("Links");

            if (dataLinksElement == null) return;

            foreach (var dataLink in DataLinks)
            {
                LoadConfig(dataLink);
            }
        }


        private void LoadConfig(IDataLink dataLink)
        {
            if (dataLink == null || dataLinksElement == null)
                return;

            // Takes the first Link whose Id attribute parses to this link's Id; Link elements
            // without an Id are skipped.
            var dbElm = dataLinksElement.Elements("Link").FirstOrDefault(i =>
                {
                    var id = (Guid?) i.Attribute("Id");
                    return id != null && id == dataLink.Id;
                });
            if (dbElm == null)
                return;

            // A link that fails to read its settings keeps its current state, and the exception is
            // discarded.
            try
            {
                dataLink.FromXElement(dbElm);
            }
            catch
            {
            }

        }

        public Guid Id => serviceUniqueId.Id;

        public string Name => serviceUniqueId.Name;

        public string Description => serviceUniqueId.Description;

        public abstract Task LoadAsync();

        public abstract Task UnloadAsync();

        public bool IsEnabled
        {
            get { return isEnabled; }
            // Enabling sets the flag before LoadAsync, which checks it; disabling clears it only
            // after UnloadAsync finishes.
            set
            {
                if (value == isEnabled)
                    return;

                // Both helpers are async void, so the setter returns before loading or unloading
                // has finished.
                if (value) EnableAsync();
                else DisableAsync();
            }
        }

        public CancellationToken CancellationToken { get; set; }

        public virtual IEnumerable<IDataLink> DataLinks => dataLinks;

        public event EventHandler<DataLinkEventArgs> DataLinkAdded;

        private void NotifyDataLinkAdded(IDataLink value)
        {
            DataLinkAdded?.Invoke(this, new DataLinkEventArgs(value));
        }

        public event EventHandler<DataLinkEventArgs> DataLinkRemoved;

        private void NotifyDataLinkRemoved(IDataLink value)
        {
            DataLinkRemoved?.Invoke(this, new DataLinkEventArgs(value));
        }

        public event EventHandler ConfigChanged;

        protected void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnDataLinkConfigChanged(object sender, EventArgs e)
        {
            NotifyConfigChanged();
        }

        private async void EnableAsync()
        {
            try
            {
                isEnabled = true;
                await LoadAsync();
            }
            catch (Exception exception)
            {
                // A failed load resets the flag, so IsEnabled reads false after the message is
                // shown.
                isEnabled = false;
                MessageBox.Show(exception.Message);
            }

        }

        private async void DisableAsync()
        {
            try
            {
                // The flag is cleared only after a successful unload; if UnloadAsync throws, the
                // client still reports itself as enabled.
                await UnloadAsync();
                isEnabled = false;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        protected void AddDataLink(IDataLink value)
        {
            if (value == null)
                return;

            // Settings are applied before the link joins the list and before its ConfigChanged is
            // subscribed, so changes made while loading are not relayed.
            LoadConfig(value);

            dataLinks.Add(value);
            value.ConfigChanged += OnDataLinkConfigChanged;
            NotifyDataLinkAdded(value);
        }

        protected void RemoveDataLink(IDataLink value)
        {
            if (value == null)
                return;

            // Only a link that was in the list is unsubscribed, cleaned up and announced; removing
            // an unknown link does nothing.
            if (dataLinks.Remove(value))
            {
                value.ConfigChanged -= OnDataLinkConfigChanged;
                value.Cleanup();
                NotifyDataLinkRemoved(value);
            }

        }
    }


    public abstract class WebNetworkServiceClient : NetworkServiceClient
    {
        protected WebNetworkServiceClient(IUniqueName item, IWebServiceController navViewNetworkDataService) : base(item)
        {
            WebServiceController = navViewNetworkDataService;
        }

        public IWebServiceController WebServiceController { get; }
    }
}
