/*
 * Event arguments that carry the connection an event refers to; the constructor throws
 * ArgumentNullException for a null connection, so handlers can rely on Connection being set.
 */
using System;

namespace ElleVo.ConnectionService.Interfaces
{

    #region ConnectionEventArgs class

    public class ConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectionEventArgs(IConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException();
            }
            Connection = connection;
        }

        public IConnection Connection { get; private set; }
    }
    #endregion ConnectionEventArgs class
}
