/*
 * Exposes a collection of data links and raises events carrying DataLinkEventArgs when a link is
 * added or removed.
 */
using ElleVo.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public interface IDataLinkProvider : IUniqueName
    {
        IEnumerable<IDataLink> DataLinks { get; }

        event EventHandler<DataLinkEventArgs> DataLinkAdded;
        event EventHandler<DataLinkEventArgs> DataLinkRemoved;
    }
}
