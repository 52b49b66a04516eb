/*
 * Abstract adapter that exposes a Crane as an IConnection. Identity, name, description, data
 * source, guidance and text item are all forwarded to the wrapped crane, and the constructor
 * rejects a null crane so those forwards always have a target. Saved XML wraps the crane's own
 * element with an Id and a Type attribute taken from the subclass; CraneFactory reads that Type to
 * pick RealTimeCrane or RemoteCrane when loading. The Load and Unload hooks do nothing here and
 * are left for subclasses.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using System;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Cranes.Models
{
    internal abstract class CraneConnection : IConnection
    {
        protected Crane crane;
        protected bool isLocal;
        protected IConnectionViewModelFactory connectionViewModelFactory;

        /// <summary>
        /// Value written to the Type attribute; it must match a name CraneFactory recognises, or
        /// loading the saved connection returns null.
        /// </summary>
        internal abstract string GetSerializationTypeName();

        public abstract IDataLink CreateNetworkServiceClient(IWebServiceController networkService);

        protected CraneConnection(Crane crane)
        {
            if (crane == null)
            {
                throw new ArgumentNullException();
            }

            this.crane = crane;
        }

        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XAttribute("Type", GetSerializationTypeName()),
                crane.ToXElement("Crane"));
        }

        public XElement ToNetworkXElement(XName name)
        {
            return null;
        }

        /// <summary>
        /// Only the Crane child is read; the Id attribute is not, because the crane's Id is fixed
        /// when the crane is constructed.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            crane.FromXElement(element.Element("Crane"));
        }

        public XElement ToStateXElement(XName name)
        {
            return null;
        }

        /// <summary>
        /// Applies incoming configuration the same way FromXElement does, through the Crane child.
        /// </summary>
        public void ApplyNetworkConfiguration(XElement element)
        {
            if (element == null)
            {
                return;
            }
            crane.FromXElement(element.Element("Crane"));
        }
        public Guid Id
        {
            get { return crane.Id; }
        }

        public string Name
        {
            get { return crane.Name; }
        }

        public string Description
        {
            get { return crane.Description; }
        }

        public string RowVersion { get; set; }

        /// <summary>
        /// A null or empty RowVersion reads as updated.
        /// </summary>
        public bool IsUpdated
        {
            get { return string.IsNullOrEmpty(RowVersion); }
            set { RowVersion = string.Empty; }
        }

        public bool IsLocal
        {
            get { return isLocal; }
        }

        public Crane Crane
        {
            get { return crane; }
        }

        public DataSource DataSource
        {
            get { return crane.DataSource; }
        }

        public GuidanceObject GuidanceObject
        {
            get { return crane.GuidanceObject; }
        }

        public TextItem TextItem
        {
            get { return crane.TextItem; }
        }

        public IConnectionViewModelFactory ConnectionViewModelFactory
        {
            get { return connectionViewModelFactory; }
        }

        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// The crane is notified first, on the caller's thread. ConfigChanged subscribers are then
        /// run through the application's dispatcher, and any exception from that dispatch is
        /// swallowed.
        /// </summary>
        public void NotifyConfigChanged()
        {
            crane.NotifyConfigChanged();

            var h = ConfigChanged;
            if (h != null)
            {
                try
                {
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() => { h(this, EventArgs.Empty); });
                }
                catch { }
            }
        }

        public virtual void Load()
        {
        }

        public virtual void OnLoaded()
        {
        }

        public virtual void Unload()
        {
        }

        public virtual void OnUnloaded()
        {
        }
    }
}
