/*
 * Event arguments that carry one data link; the constructor throws ArgumentNullException when it
 * is null.
 */
using System;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public class DataLinkEventArgs : EventArgs
    {
        public DataLinkEventArgs(IDataLink value)
        {
            if (value == null)
                throw new ArgumentNullException();
            DataLink = value;
        }

        public IDataLink DataLink { get; private set; }
    }
}
