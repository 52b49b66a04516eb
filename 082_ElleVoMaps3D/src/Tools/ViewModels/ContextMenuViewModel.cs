/*
 * Base for the exported context menus: OnViewLoaded calls the virtual InitializeMenu, which
 * subclasses override to fill the menu, and Dispose is an empty hook that subclasses override to
 * clear their items.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.Modules.Menu.Models;
using ElleVo.Common.ViewModel;
using Caliburn.Micro;
using System.ComponentModel.Composition;

namespace ElleVo.Maps3D.Tools.ViewModels
{
    [Export(typeof(IContextMenu))]
    public class ContextMenuViewModel : MenuViewModel, IContextMenu, IDisposable
    {
        public ContextMenuViewModel() : base()
        {

        }

        public virtual void InitializeMenu()
        {

        }

        public virtual void OnViewLoaded(Object view)
        {
            InitializeMenu();
        }

        public virtual void Dispose() { }

    }
}
