/*
 * Plugs file DTMs into the application as a MEF-exported module. Load restores the DTM list from
 * DTMs.xml, then starts the service's asynchronous load in the background without waiting for it.
 * It also creates the 3D and contour map view models over the service. Unload and OnUnloaded
 * release them again, so OnUnloaded relies on Load having run first. Initialize adds a ribbon
 * button, a Setup menu item and a Terrain node under the explorer's Data item. The button and the
 * menu item open the DTM configuration dialog and are enabled for administrators only.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework.LocalizedResources;
using ElleVo.MovePlan.ViewModels;
using ElleVo.Framework.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Surface.SqlSurface.Models;
using ElleVo.Surface.SqlSurface.ViewModels;
using ElleVo.Modules.Menu.Models;
using ElleVo.ResourceLibrary.fa;
using ElleVo.Common.Interfaces;

namespace ElleVo.Surface
{
	[Export( typeof( IModule ) )]
	[ModuleMetadata( 500 )]
	public class FileDtmModule : ModuleBase
	{
		private readonly FileDtmService fileDtmService;
		private ConfigXmlSerializer serializer;
		private SqlGeometryDtmsMap3DCollectionViewModel dtmMap3DViewModel;
		private ContourMapCollectionViewModel contourMapViewModel;

		// ########## Constructor

		[ImportingConstructor]
		public FileDtmModule( FileDtmService fileDtmService )
		{
			this.fileDtmService = fileDtmService;
		}

		// ########## Module Initialization

		public override void Load()
		{
			// The same service instance is passed for both constructor arguments, and the config
			// is read synchronously before the background load below starts.
			serializer = new ConfigXmlSerializer( fileDtmService, fileDtmService, "DTMs.xml", "DTMs" );
			serializer.LoadConfig();

			// The returned task is not awaited, so Load returns while DTMs may still be loading.
			Task.Run( () => fileDtmService.LoadAsync() );

			dtmMap3DViewModel = new SqlGeometryDtmsMap3DCollectionViewModel( fileDtmService );
			contourMapViewModel = new ContourMapCollectionViewModel( fileDtmService );
		}

		public override void OnLoaded()
		{
		}

		// ########## Module Unload

		public override void Unload()
		{
			fileDtmService.Unload();
		}

		public override void OnUnloaded()
		{
			dtmMap3DViewModel.Dispose();
			contourMapViewModel.Dispose();
			serializer.Dispose();
		}

		// ########## UI Initialization

		public override void Initialize()
		{
			// When positions are hidden, none of the DTM UI is added.
			if ( SecurityViewModel.HidePosition )
			{
				return;
			}

			if ( Ribbon is not null )
			{
				var group = Ribbon.FindOrCreateGroup( Strings.Setup, Strings.ConfigureGroup );

				var data = new IconUpWithBar().GetImageSource();

				group.ControlDataCollection.Add( new ButtonData
				{
					Label = "File DTMs",
					Command = new DelegateResultCommand( ConfigureDtms, CanConfigureDtms ),
					SmallImageSource = data,
					KeyTip = "D"
				} );
			}

			if ( Menu is not null )
			{
				// First throws if no menu has the Setup header.
				var setup = Menu.First( s => s.Header == Strings.SetupMenu );

				setup.Add( new MenuItem( "DTMs", ConfigureDtms, CanConfigureDtms ) );
			}

			// A null Explorer, or a Data item that is not an ExplorerItem, leaves rootItem null
			// and skips the Terrain node. First still throws if Explorer exists but has no Data
			// item.
			var rootItem = Explorer?.First( s => s.DisplayName == Strings.Data ) as ExplorerItem;

			if ( rootItem is not null )
			{
				var terrain = rootItem.FindOrCreateChild( "Terrain" );

				terrain.SymbolContent = new FontAwesome()
				{
					Icon = FontAwesomeIcon.FileImageOutline
				};

				terrain.Add( new FileDtmServiceExplorerItem( fileDtmService ) );
			}
		}

		// ########## DTM Config

		private IEnumerable<IResult> ConfigureDtms()
		{
			var dtms = new FileDtmsViewModel( fileDtmService );

			// Yielded as a coroutine result so the framework shows the dialog, owned by the main
			// window.
			yield return Show.ScreenDialog<FileDtmsViewModel>( dtms, null, new Dictionary<string, object>
			{
				{ "ShowInTaskbar", false },
				{ "ResizeMode", ResizeMode.NoResize },
				{ "SizeToContent", SizeToContent.WidthAndHeight },
				{ "Owner", Application.Current.MainWindow }
			} );
		}

		private bool CanConfigureDtms()
		{
			return Security.IsAdministrator;
		}
	}
}
