/*
 * Builds the explorer node that lists file-based DTMs and keeps it in step with FileDtmService.
 * FileDtmServiceExplorerItem adds a FileDtmExplorerItem for each FileDtm present at construction,
 * then follows the service's added and removed events. Each child opens an editor for its DTM and
 * follows renames through the DTM's Changed event. Both classes detach their event handlers in
 * Dispose.
 */
using System;
using System.Windows;
using ElleVo.Framework;
using ElleVo.ResourceLibrary.fa;
using ElleVo.Modules.Explorer.Models;
using ElleVo.NavViewCore.DTM;
using ElleVo.Surface.SqlSurface.ViewModels;
using ElleVo.Surface.SqlSurface.Models;
using System.Linq;

namespace ElleVo.MovePlan.ViewModels
{
	internal class FileDtmServiceExplorerItem : ExplorerItem
	{
		private readonly FileDtmService _fileDtmService;

		public FileDtmServiceExplorerItem( FileDtmService fileDtmService)
			: base(
				  "File DTMs",
				  () => new FileDtmsViewModel( fileDtmService ),
				  null )
		{
			this._fileDtmService = fileDtmService;

			SymbolContent = new FontAwesome()
			{
				Icon = FontAwesomeIcon.FileImageOutline
			};

			foreach ( var item in fileDtmService.Dtms.OfType<FileDtm>() )
			{
				Add( new FileDtmExplorerItem( item, fileDtmService ) );
			}

			_fileDtmService.DtmAdded += OnDtmAdded;
			_fileDtmService.DtmRemoved += OnDtmRemoved;
		}

		private void OnDtmAdded( object sender, IDtm e )
		{
			// The service can hold other IDtm kinds; only FileDtm entries get a node here.
			if ( !( e is FileDtm fileDtm ) )
			{
				return;
			}

			// Dispatcher.Invoke applies the change to the tree on the UI thread, whichever thread
			// raised the event.
			Application.Current.Dispatcher.Invoke( () =>
			{
				Add( new FileDtmExplorerItem( fileDtm, _fileDtmService ) );
			} );
		}

		private void OnDtmRemoved( object sender, IDtm e )
		{
			if ( !( e is FileDtm fileDtm ) )
			{
				return;
			}

			// Matches by Id rather than by reference, so a different instance of the same DTM
			// still finds its node.
			var found = Children.OfType<FileDtmExplorerItem>().FirstOrDefault( i => i.FileDtm.Id == fileDtm.Id );

			if ( found is not null )
			{
				Application.Current.Dispatcher.Invoke( () =>
				{
					Children.Remove( found );
					// Disposing the removed child detaches its Changed handler from the DTM.
					found.Dispose();
				} );
			}
		}

		public override void Dispose()
		{
			base.Dispose();

			_fileDtmService.DtmAdded -= OnDtmAdded;
			_fileDtmService.DtmRemoved -= OnDtmRemoved;
			Children.Clear();
		}
	}

	internal class FileDtmExplorerItem : ExplorerItem
	{
		private readonly FileDtmService _fileDtmService;

		public FileDtmExplorerItem( FileDtm fileDtm, FileDtmService fileDtmService )
			: base(
				  fileDtm.Name,
				  () => new FileDtmViewModel( fileDtm, DialogButtons.OkApplyCancel ),
				  null )
		{
			this._fileDtmService = fileDtmService;

			FileDtm = fileDtm;

			DisplayName = fileDtm.Name;
			this.Priority = 15;

			// Keeps DisplayName in step when the DTM is renamed.
			fileDtm.Changed += OnChanged;
		}

		public FileDtm FileDtm { get; }

		private void OnChanged( object sender, EventArgs e )
		{
			DisplayName = FileDtm.Name;
		}

		public override void Dispose()
		{
			FileDtm.Changed -= OnChanged;
			base.Dispose();
		}
	}
}
