using System;
using System.Collections.Generic;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;

namespace ElleVo.Backgrounds.Models
{
    /// <summary>
    /// Holds the map backgrounds of the project: the map layers draw them, the configuration dialog
    /// edits them and the network service shares them with the other stations.
    /// </summary>
    public interface IMapBackgroundService : ILoadable
    {
        IEnumerable<Background> Backgrounds { get; }

        event EventHandler<EventArgs<Background>> ItemAdded;

        event EventHandler<EventArgs<Background>> ItemRemoved;

        void AddItem(Background background);

        void RemoveItem(Background background);

        /// <summary>
        /// Creates a background from the file and adds it.
        /// </summary>
        void AddFile(string fileName);
    }
}
