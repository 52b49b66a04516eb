/*
 * Exports a polyline action entry that does no processing itself; CanProcess returns false and
 * Process yields no results. It only offers two children, CreateWatchGroupFromPolyline and
 * AddPolylineToExisting, built from the injected services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.WatchRegions.Models;

[Export(typeof(IProcessPolyline))]
internal class ProcessPolyline : IProcessPolyline, IUniqueName
{
    static readonly Guid UniqueId = new("{892B4EE3-2999-41A8-9992-A0E79606C16E}");

    private readonly IWatchGroupService watchGroupService;
    private readonly IGuidanceObjectService guidanceObjectService;
    private readonly UserGuidanceService guidanceService;

    [ImportingConstructor]
    public ProcessPolyline(IWatchGroupService watchGroupService, IGuidanceObjectService guidanceObjectService, UserGuidanceService guidanceService)
    {
        this.watchGroupService = watchGroupService;
        this.guidanceObjectService = guidanceObjectService;
        this.guidanceService = guidanceService;
    }

    public Guid Id => UniqueId;
    public string Name => "Watch Group";
    public string Description => String.Empty;

    /// <summary>
    /// Each enumeration creates fresh child instances. The first receives all three services and
    /// the second receives only the watch group service.
    /// </summary>
    public IEnumerable<IProcessPolyline> Children
    {
        get
        {
            yield return new CreateWatchGroupFromPolyline(watchGroupService, guidanceObjectService, guidanceService);
            yield return new AddPolylineToExisting(watchGroupService);
        }
    }

    public IEnumerable<IResult> Process(PolylineEntity polyline)
    {
        yield break;
    }

    public bool CanProcess(PolylineEntity polyline)
    {
        // Returning false keeps this entry from being applied to a polyline directly, so the work
        // falls to its children.
        return false;
    }
}
