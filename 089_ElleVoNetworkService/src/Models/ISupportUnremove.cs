/*
 * A contract that exposes the ids of items to restore and a method to report each restored id.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace ElleVo.NetworkService.Models
{
    public interface ISupportUnremove
    {
        IEnumerable<Guid> ItemsToUnremove { get; }
        void NotifyItemUnremoved(Guid id);
    }
}
