/*
 * Registers the map view with the host shell when the module initializes: a View menu entry and a
 * ribbon button both run ViewMap, which shows the MapViewModel tool. As the layout item factory,
 * it also creates a new MapViewModel when the layout asks for that type, and returns null for any
 * other type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using Caliburn.Micro;
using ElleVo.Maps.ViewModels;
using System.Windows.Media.Imaging;

namespace ElleVo.Maps
{
    /// <summary>
    /// MEF Module configurator.  
    /// </summary>
    [Export( typeof( IModule ) )]
    [ModuleMetadata( 50 )]
    public class Module : ModuleBase, ILayoutItemFactory
    {
        #region IModuleConfigurator Members

        public override void Initialize()
        {
            // Each registration is skipped when the host supplies no menu or no ribbon. The entry
            // goes under the menu item whose header equals the framework's View menu string, and
            // First throws if no item matches.
            if( Menu != null )
            {
                Menu.First( x => x.Header == Framework.LocalizedResources.Strings.ViewMenu ).Add(
                    new MenuItem( LocalizedResources.Strings.Map, ViewMap ).WithUISymbol(
                    "û", "Webdings"));
            }

            if( Ribbon != null )
            {
                // Finds or creates the Windows group on the View tab, so an existing group is
                // reused rather than duplicated.
                GroupData groupData = Ribbon.FindOrCreateGroup( Framework.LocalizedResources.Strings.View, Framework.LocalizedResources.Strings.Windows, 0 );

                // This small image serves both as the button's small icon and as its tooltip
                // image.
                BitmapImage bitmapImageSmall = new BitmapImage( new Uri( @"pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/MapColor.png" ) );

                groupData.ControlDataCollection.Add( new ButtonData
                {
                    Label           = LocalizedResources.Strings.Map,
                    Command         = new DelegateResultCommand( ViewMap ),
                    SmallImageSource = bitmapImageSmall,
                    LargeImageSource = new BitmapImage( new Uri( @"pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/MapColor.png" ) ),
                    ToolTipTitle    = "Add Map View",
                    ToolTipDescription = "Add a map view to the current workspace",
                    ToolTipImageSource = bitmapImageSmall,
                    KeyTip          = "M"
                } );
            }
        }

        /// <summary>
        /// A coroutine for the framework's result runner; yielding Show.Tool asks the shell to
        /// display the map tool.
        /// </summary>
        IEnumerable<IResult> ViewMap()
        {
            yield return Show.Tool<MapViewModel>();
        }

        /// <summary>
        /// Takes the first registered MapViewModel, if any, and asks for its view, then yields a
        /// single null result.
        /// </summary>
        IEnumerable<IResult> ConfigureMap()
        {
            var map = IoC.GetAll<MapViewModel>().FirstOrDefault();

            if( map != null )
            {
                map.GetView();
            }

            yield return null;
        }

        #endregion

        #region ILayoutItemFactory Members

        /// <summary>
        /// Only MapViewModel is recognized and contentId is ignored, so every matching request
        /// produces a fresh instance.
        /// </summary>
        public ILayoutItem CreateLayoutItem( Type type, string contentId )
        {
            if( type == typeof( MapViewModel ) )
                return new MapViewModel();

            return null;
        }

        #endregion
    }
}
