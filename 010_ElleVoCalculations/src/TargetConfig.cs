/*
 * Interfaces for types that hold a settable list of relative static targets, or of remote target
 * configs of type T.
 */
using System.Collections.Generic;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations
{
    public interface IHaveRelativeStaticTargets
    {
        List<RelativeStaticTarget> Targets { get; set; }
    }

    public interface IHaveTargetConfigs <T> where T : TargetConfig
    {
        List<T> RemoteTargets { get; set; }
    }

}
