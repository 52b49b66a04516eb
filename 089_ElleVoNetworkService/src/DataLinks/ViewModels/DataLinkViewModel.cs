/*
 * Base for view models that show a data link's status. Update copies the name, link state, last
 * message and age of the last update from the link into properties that raise change
 * notifications. It runs once on construction and is public and virtual, so it can be called again
 * to refresh and overridden to copy more.
 */
namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    using System;

    using ElleVo.Common.Time;
    using ElleVo.Common.ViewModel;
    using ElleVo.NetworkService.DataLinks.Models;

    public abstract class DataLinkViewModel : BindableObject
    {
        protected IDataLink dataLink;

        private string name;
        private bool isLinkOk;
        private string lastMessage;
        private string timeSinceLastUpdate;

        /// <summary>
        /// A null link throws at once, so every other member can rely on dataLink being set. Update
        /// is virtual and called here, so an override runs before the derived constructor's own
        /// body.
        /// </summary>
        protected DataLinkViewModel(IDataLink dataLink)
        {
            if (dataLink == null)
            {
                throw new ArgumentNullException();
            }

            this.dataLink = dataLink;
            this.Update();
        }

        public string ServiceName { get; private set; }

        public IDataLink DataLink => this.dataLink;

        /// <summary>
        /// Remote links are shown but not offered for configuration.
        /// </summary>
        public bool IsConfigurable => !(this.dataLink is RemoteDataLink);

        public string Name
        {
            get => this.name;
            set
            {
                // Notifies only on a real change, so repeated Update calls with the same values
                // raise no events.
                if (value != this.name)
                {
                    this.name = value;
                    this.NotifyOfPropertyChange();
                }
            }
        }

        public bool IsLinkOk
        {
            get => this.isLinkOk;
            set
            {
                if (value != this.isLinkOk)
                {
                    this.isLinkOk = value;
                    this.NotifyOfPropertyChange();
                }
            }
        }

        public string LastMessage
        {
            get => this.lastMessage;
            set
            {
                if (value != this.lastMessage)
                {
                    this.lastMessage = value;
                    this.NotifyOfPropertyChange();
                }
            }
        }

        public string TimeSinceLastUpdate
        {
            get => this.timeSinceLastUpdate;
            set
            {
                if (value != this.timeSinceLastUpdate)
                {
                    this.timeSinceLastUpdate = value;
                    this.NotifyOfPropertyChange();
                }
            }
        }

        public virtual void Update()
        {
            this.Name = this.dataLink.Name;
            this.IsLinkOk = this.dataLink.IsLinkOk;
            this.LastMessage = this.dataLink.LastMessage;
            // With no update time yet, the age shows "--". Otherwise it is the span from the
            // system clock's current time back to the last update, turned into text by
            // ToAgeString.
            this.TimeSinceLastUpdate =
                this.dataLink.LastUpdateTime.HasValue
                    ? (TimeController.SystemNow - this.dataLink.LastUpdateTime.Value).ToAgeString(1, true)
                    : "--";
        }

        /// <summary>
        /// Sets ServiceName and returns this same instance, so the call can be chained onto the
        /// factory result.
        /// </summary>
        public DataLinkViewModel WithServiceName(string value)
        {
            this.ServiceName = value;

            return this;
        }
    }
}
