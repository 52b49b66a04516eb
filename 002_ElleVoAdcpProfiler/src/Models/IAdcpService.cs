/*
 * Combines profile add and remove, loading, config-change and serialization contracts with a
 * ribbon setter and licence flag.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Modules.Ribbon;

namespace ElleVo.AdcpProfiler.Models
{
    internal interface IAdcpService : IAddRemoveModel<IAdcpProfile>, ILoadable, IConfigChanged, IXSerializable
    {
        void SetRibbon(IRibbon value);

        bool IsFeatureLicensed { get; }
    }
}
