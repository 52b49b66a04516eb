/*
 * The contract for one tracked AIS vessel: an MMSI identity, static and dynamic data, a display
 * config, and two events. Updated signals new data, and StaticConfigChanged signals new display
 * settings. Guidance targets subscribe to Updated to refresh their copies of position and motion.
 * Static updates report a bool result, while dynamic updates return nothing.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.Visualizations;
using System.Windows.Media;

namespace ElleVo.Ais.Models
{
    internal interface IAisTarget : IUniqueName, IDisposable
    {
        uint Mmsi { get; }

        AisTargetDataSource DataSource { get; }

        AisStaticData StaticData { get; }

        AisDynamicData DynamicData { get; }

        int StaticHash { get; }

        /// <summary>
        /// A flag to determine if it is stale and the owner may wish to remove it.
        /// </summary>
        bool IsStalePosition { get; }

        SpatialEntities StaticDataSpatialEntities { get; }

        SolidColorBrush GetBrush();

        IHaveBodyState Vehicle { get; }

        AisStaticConfig AisStaticConfig { get; }

        event EventHandler<EventArgs> StaticConfigChanged;

        void UpdateStaticConfig(AisTargetGraphicConfig item, IFileSyncService fileService);

        bool Update(AisMessageStatic staticData);

        void Update(ICommonDynamic dynamicData);

        event EventHandler<EventArgs> Updated;

        bool CanRemove();
    }
}
