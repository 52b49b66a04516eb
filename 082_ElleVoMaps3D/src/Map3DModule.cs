/*
 * Adds a 3D map view to the application shell. When the module is initialized, it puts an entry
 * under the View menu and a button in the View ribbon's Windows group. Both share one icon, and
 * both open a new Map3DViewModel as a tool window.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Maps3D.LocalizedResources;
using ElleVo.Maps3D.ViewModels;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media.Imaging;
using FrameworkStrings = ElleVo.Framework.LocalizedResources.Strings;

namespace ElleVo.Maps3D
{
	[Export(typeof(IModule))]
	[ModuleMetadata(50, null)]
    public class Map3DModule : ModuleBase
    {
        public override void Initialize()
        {
            var menuIcon = new BitmapImage(
                    new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/CoordinateRectangular3D.png")
				);
			if (Menu != null)
			{
				// First throws if no entry has the View header; the menu is touched only when it
				// exists.
				Menu.First(x => x.Header == FrameworkStrings.ViewMenu)
					.Add(new MenuItem(Strings.Map3D, Add3DView).WithImageSource(menuIcon));
			}
			if (Ribbon != null)
			{
                // The group is created when missing, so the button always has a place to go.
                var controlDataCollection = Ribbon.FindOrCreateGroup(FrameworkStrings.View, FrameworkStrings.Windows).ControlDataCollection;
				ButtonData add3DViewButtonData = new ButtonData
				{
					Label = Strings.Map3D,
					Command = new DelegateResultCommand(Add3DView, CanAdd3DView),
					SmallImageSource = menuIcon,
					ToolTipTitle = "Add 3D View",
					ToolTipDescription = "Add a 3D view to the current workspace",
					ToolTipImageSource = menuIcon,
					KeyTip = "3"
				};
				controlDataCollection.Add(add3DViewButtonData);
			}
        }

		/// <summary>
		/// Each run yields one result showing a fresh Map3DViewModel, so every click opens another
		/// 3D view.
		/// </summary>
		private IEnumerable<IResult> Add3DView()
		{

            yield return Show.Tool(new Map3DViewModel());

		}

		private bool CanAdd3DView()
		{
			// The button is always enabled.
			return true;
		}
    }
}
