/*
 * Exports the files feature as a module that hands its lifecycle to the injected FileLibrary: Load
 * runs base loading before Initialize, and Unload runs Cleanup before base unloading, reversing
 * that order.
 */
using System.ComponentModel.Composition;
using ElleVo.Framework;

namespace ElleVo.Files
{
    [Export(typeof(IModule)), ModuleMetadata(1000)]
    internal class Module : ModuleBase
    {
        private readonly FileLibrary appService;

        [ImportingConstructor]
        public Module(FileLibrary appService)
        {
            this.appService = appService;
        }

        public override void Unload()
        {
            appService?.Cleanup();
            base.Unload();
        }

        public override void Load()
        {
            base.Load();
            appService.Initialize();
        }
    }
}
