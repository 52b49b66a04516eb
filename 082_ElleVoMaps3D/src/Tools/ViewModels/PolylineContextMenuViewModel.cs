/*
 * Context menu for the polyline tool. It adds no menu items; its ClosePolyline action marks the
 * tool as done by setting its Done flag, and the guard for that action always allows it.
 */
using ElleVo.Common.Interfaces;

using ElleVo.Framework.Services;
using ElleVo.Modules.Menu.ViewModels;
using Caliburn.Micro;
using System.ComponentModel.Composition;

using ElleVo.Documents.Models;
using ElleVo.Framework.Results;
using ElleVo.Modules.Menu.Models;

using ElleVo.Maps3D.Models;

namespace ElleVo.Maps3D.Tools.ViewModels
{
    [Export(typeof(IContextMenu))]
    public class PolylineContextMenuViewModel : ContextMenuViewModel
    {
        PolylineTool polylineTool = null;

        public PolylineContextMenuViewModel(PolylineTool polylineTool) : base()
        {
            InitializeMenu();
            this.polylineTool = polylineTool;
        }

        public override void InitializeMenu()
        {
        }

        public void ClosePolyline(object o)
        {
            polylineTool.Done = true;
        }

        public bool CanClosePolyline()
        {
            return true;
        }

    }
}
