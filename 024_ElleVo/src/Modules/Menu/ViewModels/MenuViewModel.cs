/*
 * Publishes the menu model through MEF as the IMenu export, adding nothing to the inherited
 * MenuModel behaviour.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using System.Windows.Interop;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.Modules.Menu.ViewModels
{
    [Export(typeof(IMenu))]
    public class MenuViewModel : ElleVo.Modules.Menu.Models.MenuModel
    {
        public MenuViewModel()
        {
        }
    }
}
