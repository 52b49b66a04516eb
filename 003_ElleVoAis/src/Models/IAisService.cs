using ElleVo.Common.Ais;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Owns the live AIS targets and raises add and remove events that guidance and display layers
    /// follow.
    /// </summary>
    interface IAisService : IAisTargetService, IUniqueName, ILoadable
    {
        IEnumerable<IAisTarget> Items { get; }
        IFileSyncService FileService { get; }
        AisLayerConfig DefaultAisLayerConfig { get; }
        IAisTarget AddOrUpdate(IAisMessage message);
        /// <summary>
        /// The overload with a source location and item limit lets the service bound how many
        /// targets it keeps.
        /// </summary>
        IAisTarget AddOrUpdate(IAisMessage message, Geographic2D sourceLocation, int maxItems);
        /// <summary>
        /// Returns a bool indicating whether the subscriber data was applied.
        /// </summary>
        bool AddOrUpdateFromSubscriber(ICommonDynamic commonDynamic);
        XElement ToXElement(XName name);
        void FromXElement(XElement element);
        event EventHandler<AisTargetEventArgs> TargetAdded;
        event EventHandler<AisTargetEventArgs> TargetRemoved;

        IAisTarget Find(uint mmsi);

        AisServiceConfig Config { get; }
        /// <summary>
        /// Update the service config
        /// </summary>
        /// <param name="config"></param>
        /// <param name="isRemoteUpdate">
        /// True if this is to remotely notify that the config should be updated.
        /// False if the local config does need to be notified.
        /// </param>
        void UpdateConfig(AisServiceConfig config, bool isRemoteUpdate = false);
        void UpdateStaticConfig(AisTargetGraphicConfig config);
        /// <summary>
        /// Notifies when the global config that applies to all vessels have changed.
        /// </summary>
        event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Raises ConfigChanged for changes that apply to every vessel.
        /// </summary>
        void NotifyConfigChanged();
    }
}
