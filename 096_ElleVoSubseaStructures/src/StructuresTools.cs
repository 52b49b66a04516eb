/*
 * Exports a map tool through MEF that, on Load, runs the base setup with the map alone, builds a
 * context menu bound to itself and keeps the first extra argument as its structure; Dispose tears
 * down the base, then that menu.
 */
using System.ComponentModel.Composition;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Tools;
using ElleVo.SubseaStructures.Models;
using ElleVo.SubseaStructures.ViewModels;

namespace ElleVo.SubseaStructures
{
    /// <summary>
    /// Main controller for loading Subsea Structure models.
    /// </summary>
    [Export(typeof(StructuresTools))]
    public class StructuresTools : Tool
    {
        public StructuresTools()
        {
            
        }

        public Structure Structure { get; private set; }

        public override void Load(Map3D map3d, object o1, object o2)
        {
            base.Load(map3d, null, null);

            ContextMenu = new StructuresContextMenuViewModel(this);

            // Structure stays null when o1 is not a Structure.
            Structure = o1 as Structure;
        }

        public override void Dispose()
        {
            base.Dispose();
            ContextMenu.Dispose();
        }
    }
}
