/*
 * Declares a list of acoustic link entries that callers add to, remove from and save. Events
 * report each addition and removal so listeners can follow the list.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace ElleVo.Acoustics
{
    public interface IAcousticLinkProvider
    {
        IList<AcousticLinkData> AcousticLinks { get; }
        void AddAcousticLink(AcousticLinkData item, bool isLoading = false);
        void RemoveAcousticLink(AcousticLinkData item, bool isUnloading = false);
        void SaveAcousticLinks();
        event EventHandler<EventArgs<AcousticLinkData>> AcousticLinkAdded;
        event EventHandler<EventArgs<AcousticLinkData>> AcousticLinkRemoved;
    }
}
