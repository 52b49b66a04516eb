/*
 * Exports a root entry for guidance-object actions that does no processing itself; CanProcess
 * returns false and Process yields nothing. Its three children are built from the injected
 * services, and the last one lists one AddGuidanceObjectToWatchGroup per existing watch group.
 * AddGuidanceObjectToExisting follows the same pattern and contributes only children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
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

[Export(typeof(IProcessGuidanceObject))]
internal class ProcessGuidanceObject : IProcessGuidanceObject, IUniqueName
{
    static readonly Guid UniqueId = new("{E0767EBA-5DCA-43E6-AA52-E27C310D2EE7}");
    
    private readonly IExclusionZoneService exclusionZoneService;
    private readonly IWatchGroupService watchGroupService;
    private readonly IGuidanceObjectService guidanceObjectService;
    private readonly UserGuidanceService guidanceService;

    [ImportingConstructor]
    public ProcessGuidanceObject(IExclusionZoneService exclusionZoneService,
        IWatchGroupService watchGroupService,
        IGuidanceObjectService guidanceObjectService,
        UserGuidanceService guidanceService)
    {
        this.watchGroupService = watchGroupService;
        this.exclusionZoneService = exclusionZoneService;
        this.guidanceObjectService = guidanceObjectService;
        this.guidanceService = guidanceService;
    }

    public Guid Id => UniqueId;
    public string Name => "Exclusion/Watch Regions: ";
    public string Description => string.Empty;

    /// <summary>
    /// A fresh set of child objects is created on each enumeration, and they all share the services
    /// injected here.
    /// </summary>
    public IEnumerable<IProcessGuidanceObject> Children
    {
        get
        {
            yield return new CreateExclusionZoneRegionFromGuidanceObject(exclusionZoneService, guidanceObjectService, guidanceService);
            yield return new CreateWatchGroupFromGuidanceObject(watchGroupService, guidanceObjectService, guidanceService);
            yield return new AddGuidanceObjectToExisting(watchGroupService);
        }
    }

    public IEnumerable<IResult> Process(IGuidanceObject polyline)
    {
        yield break;
    }

    public bool CanProcess(IGuidanceObject polyline)
    {
        // Always false, so this entry serves only as a parent of its children.
        return false;
    }
}
internal class AddGuidanceObjectToExisting : IProcessGuidanceObject, IUniqueName
{
    static readonly Guid UniqueId = new("9636E8A8-2946-451C-AB23-6BE2B57C5BD1");

    private readonly IWatchGroupService watchGroupService;

    /// <summary>
    /// ProcessGuidanceObject.Children also creates this class directly, passing in its own watch
    /// group service.
    /// </summary>
    [ImportingConstructor]
    public AddGuidanceObjectToExisting(IWatchGroupService watchGroupService)
    {
        this.watchGroupService = watchGroupService;
    }

    public Guid Id => UniqueId;
    public string Name => "Add To Watch Group: ";
    public string Description => string.Empty;

    /// <summary>
    /// Evaluated lazily on every enumeration, so the list follows the watch groups present at that
    /// moment and is empty when there are none.
    /// </summary>
    public IEnumerable<IProcessGuidanceObject> Children => this.watchGroupService.WatchGroups.Select(watchGroup => new AddGuidanceObjectToWatchGroup(watchGroup));

    public IEnumerable<IResult> Process(IGuidanceObject polyline)
    {
        yield break;
    }

    public bool CanProcess(IGuidanceObject polyline)
    {
        return false;
    }
}
