using System.ComponentModel.Composition;
using ElleVo.Framework;
using ElleVo.TimeSync.Models;

namespace ElleVo.TimeSync;

/// <summary>
/// Runs the UTC time sync for the program's lifetime: its config is read on load, its strategy
/// starts once the modules have loaded, and it stops on unload. Loaded early, so the other modules
/// see synced time.
/// </summary>
[Export(typeof(IModule))]
[Export]
[ModuleMetadata(5)]
internal class TimeSyncModule : ModuleBase
{
    [ImportingConstructor]
    public TimeSyncModule(UtcTimeSync utcTimeSync)
    {
        UtcTimeSync = utcTimeSync;
    }

    public UtcTimeSync UtcTimeSync { get; }

    public override void Load()
    {
        base.Load();
        UtcTimeSync.Load();
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        UtcTimeSync.OnLoaded();
    }

    public override void Unload()
    {
        UtcTimeSync.Unload();
        base.Unload();
    }

    public override void OnUnloaded()
    {
        UtcTimeSync.OnUnloaded();
        base.OnUnloaded();
    }
}
