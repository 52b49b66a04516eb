using ElleVo.BigTextView;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.Interfaces;
using System;

namespace ElleVo.ConnectionService.Models
{
    /// <summary>
    /// Class is used for display in the big text window
    /// </summary>
    internal class ConnectionAttributesText : TextItem
    {
        /// <summary>
        /// Name of the connection
        /// </summary>
        TextItem<string> nameText;

        /// <summary>
        /// Description of the connection
        /// </summary>
        TextItem<string> descriptionText;

        /// <summary>
        /// Connection attached to this item
        /// </summary>
        private readonly IConnection connection;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">unique name</param>
        public ConnectionAttributesText(IUniqueName item, IConnection connection) : base(item)
        {
            // The name and description items take their ids from this item's id, so each
            // connection gets its own pair.
            nameText = new TextItem<string>(UniqueName.CreateForNamespace(this.Id, "Name"),
                (o) => o, null);

            descriptionText = new TextItem<string>(UniqueName.CreateForNamespace(this.Id, "Description"),
                (o) => o, null);

            this.AddItem(nameText);
            this.AddItem(descriptionText);

            // With a null connection the texts stay empty and no event is hooked.
            if (connection != null)
            {
                this.connection = connection;
                // Called once directly with the connection as sender so the text shows values
                // before any change happens.
                this.OnConnectionChanged(connection, EventArgs.Empty);
                this.connection.ConfigChanged += OnConnectionChanged;
            }
        }

        /// <summary>
        /// Connection attached to this item
        /// </summary>
        public IConnection Connection
        {
            get 
            {
                return this.connection;
            }
        }

        /// <summary>
        /// Event handler for when the connection config has changed
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">event args</param>
        private void OnConnectionChanged(object sender, EventArgs e)
        {
            // The sender is used rather than the field, and a sender that is not an IConnection is
            // ignored.
            var connection = sender as IConnection;
            if (connection != null)
            {
                nameText.UpdateData(TimeController.SystemNow, connection.Name);
                descriptionText.UpdateData(TimeController.SystemNow, connection.Description);
            }
        }

        /// <summary>
        /// When the bit is unloaded, clean anything up here
        /// </summary>
        protected override void OnCleanup()
        {
            // Unsubscribes so the connection does not keep this text item alive.
            if (this.connection != null)
            {
                this.connection.ConfigChanged -= OnConnectionChanged;
            }
        }
    }
}
