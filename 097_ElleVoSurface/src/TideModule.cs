/*
 * Adds a tide database module that loads tide stations and shows them in the explorer and on the
 * map. OnLoadWorkspace builds the explorer branch. OnLoadAsync points the context factory at the
 * current connection and project, loads TideService, and then creates the map view model. OnUnload
 * disposes the map view model, unloads the service and removes the explorer branch. The map view
 * model exists only between OnLoadAsync and OnUnload.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel.Composition;
using ElleVo.DatabaseConnection;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Surface.Tides.Models;
using ElleVo.Surface.Tides.Persistence;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Framework;
using ElleVo.ResourceLibrary.fa;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Surface.Tides.ViewModels;

namespace ElleVo.Surface
{
	public class TideModule : DatabaseModule
	{
		private readonly TideService tideService;
		private readonly TideContextFactory tideContextFactory;

		private ExplorerItem tideExplorerItem;
		private TideStationsMapCollectionViewModel mapCollectionVM;

		[ImportingConstructor]
		private TideModule(
			TideContextFactory tideContextFactory,
			TideService tideService )
		{
			this.tideContextFactory = tideContextFactory;
			this.tideService = tideService;
		}

		public override Guid Id => new Guid( "5639DB8B-2C5E-405A-BD49-7FCF0F41CCA5" );

		public override string Name => "Tide";

		public override string Description => "Tide Database Module";

		public override bool CanUseCustomProvider => true;

		/// <summary>
		/// With a custom file location, every read creates a new provider; otherwise the base
		/// provider is returned.
		/// </summary>
		public override IConnectionProvider ConnectionProvider => UseCustomFileLocation
			? new ConnectionProvider( DatabaseConnection.ConnectionProperties, UseCustomFileLocation, CustomFileLocation )
			: base.ConnectionProvider;

		public override LoadModes SupportedModes
		{
			// CreateUpgrade names All: the module loads in real time and in replay.
			get { return LoadModes.CreateUpgrade; }
		}

		protected override void OnLoadWorkspace()
		{
			LoadUI();
		}

		protected override async Task OnLoadAsync()
		{
			// The factory must be updated before Load so the service reads from the current
			// connection and project.
			tideContextFactory.Update( ConnectionProvider, Config.ProjectName );

			await tideService.Load( tideContextFactory );

			mapCollectionVM = new TideStationsMapCollectionViewModel( tideService );
		}

		protected override void OnUnload()
		{
			// Set to null after disposal so the module no longer holds the released view model.
			mapCollectionVM.Dispose();
			mapCollectionVM = null;

			tideService.Unload();
			UnloadUI();
		}

		private void LoadUI()
		{
			tideExplorerItem = new ExplorerItem( "Tides" );
			// Each child gets a factory delegate that builds its view model over the shared
			// TideService.
			tideExplorerItem.Add( new ExplorerItem( "Management", () => new TideStationsViewModel( tideService ) { DialogButtons = DialogButtons.OkApplyCancel } ) );
			tideExplorerItem.Add( new ExplorerItem( "Query", () => new TideQueryViewModel( tideService ) ) );

			DatabaseExplorerItem.Add( tideExplorerItem );
		}

		private void UnloadUI()
		{
			// The null check makes a repeated unload, or an unload before LoadUI has run, do
			// nothing.
			if ( tideExplorerItem is not null )
			{
				DatabaseExplorerItem.Remove( tideExplorerItem );
				tideExplorerItem = null;
			}
		}
	}
}
