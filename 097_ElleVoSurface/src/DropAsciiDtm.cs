/*
 * Imports ESRI ASCII grid files dropped onto the map as file-based DTMs. ProcessFilesAsync filters
 * the dropped paths by extension and hands each match to ImportAscii. ImportAscii builds an
 * importer dialog model, guesses the horizontal CRS from a sibling .prj file, and passes the model
 * to DoImportAsync. DoImportAsync shows the dialog, runs DTM creation on a worker thread behind a
 * cancellable progress window, and registers the result with the injected FileDtmService. Files
 * are imported one after another, and each waits for its dialog and creation to finish before the
 * next starts.
 */
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using System.ComponentModel.Composition;
using ElleVo.Surface.SqlSurface.Models;
using ElleVo.Surface.SqlSurface.ViewModels;
using ElleVo.Maps;
using ElleVo.Common.Extensions;
using System;
using Caliburn.Micro;
using ElleVo.Framework;
using System.Collections.Generic;
using ElleVo.Framework.ViewModels;
using System.Threading;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.Surface
{
	public class DropAsciiDtm : IMapFileDropHandler
	{
		private readonly FileDtmService dtmService;

		// ########## Constructor

		[ImportingConstructor]
		public DropAsciiDtm( FileDtmService dtmService )
		{
			this.dtmService = dtmService;
		}

		public async Task ProcessFilesAsync( string[] files )
		{
			foreach ( var file in files )
			{
				var extension = Path.GetExtension( file );

				if ( !string.IsNullOrEmpty( extension ) )
				{
					// Matches any extension ending in "asc" regardless of case, so both ".ASC" and
					// ".asc" qualify; other dropped files are skipped without any message.
					if ( extension.ToLower().EndsWith( "asc" ) )
					{
						await ImportAscii( file );
					}
				}
			}
		}

		// ########## Grid Import

		private async Task ImportAscii( string fileName )
		{
			var importer = new EsriAsciiGridImporterViewModel()
			{
				Filename = fileName
			};

			importer.OnFileSelected();

			var vm = new SqlDataImporterViewModel( importer ) { DisplayName = "Import ESRI ASCII Grid" };

			var prjFilename = Path.ChangeExtension( fileName, "prj" );

			if ( File.Exists( prjFilename ) )
			{
				try
				{
					// "PROJCS["NAD_1983_UTM_Zone_14N",GEOGCS["GCS_North_American_1983",DATUM["D_North_American_1983",SPHEROID["GRS_1980",6378137,298.257222101]],PRIMEM["Greenwich",0],UNIT["Degree",0.017453292519943295]],PROJECTION["Transverse_Mercator"],PARAMETER["latitude_of_origin",0],PARAMETER["central_meridian",-99],PARAMETER["scale_factor",0.9996],PARAMETER["false_easting",500000],PARAMETER["false_northing",0],UNIT["Meter",1]]"

					var wkt = File.ReadAllText( prjFilename );

					if ( wkt != null )
					{
						// Takes the text between the first pair of double quotes, which is the
						// first quoted name in the WKT. A file with no quote throws here and falls
						// to the catch below, so the default CRS selection stays.
						var projName = wkt.Split( '"' )[1];

						// Find it in the possible Horizontal Crs's

						var bestDist = int.MaxValue;

						// Picks the CRS whose name has the smallest edit distance to the
						// projection name. The strict < keeps the first of several equally close
						// candidates, and an empty list leaves the selection unchanged.
						foreach ( var item in vm.AvailableHorizontalCrs )
						{
							var dist = item.CrsName.LevenshteinDistance( projName );

							if ( dist < bestDist )
							{
								bestDist = dist;
								vm.SelectedHorizontalCrs = item;
							}
						}
					}
				}
				catch ( Exception )
				{
					// Ignore
				}
			}
			await DoImportAsync( vm );
		}

		private async Task DoImportAsync( SqlDataImporterViewModel vm )
		{
			try
			{
				// Only an explicit OK (true) continues; false or null from cancelling or closing
				// the dialog ends the import with nothing added.
				if ( DialogHelper.ShowDialog( vm, null, new Dictionary<string, object>
				{
					{ "WindowStyle", WindowStyle.SingleBorderWindow },
					{ "ShowInTaskbar", false },
					{ "ResizeMode", ResizeMode.CanResize }
				} ) == true )
				{
					var dtmCreationSpec = vm.CreateDtmCreationSpec();

					using var cancellationTokenSource = new CancellationTokenSource();

					var cancellationToken = cancellationTokenSource.Token;

					var cancelCommand = new CancelCommand( cancellationTokenSource );


					var progressVM = new ProgressDialogViewModel( cancellationToken, cancelCommand )
					{
						DisplayName = "Importing DTM"
					};

					try
					{
						IoC.Get<IWindowManager>().ShowWindow( progressVM, null, new Dictionary<string, object>
						{
							{ "ShowInTaskbar", false },
							{ "ResizeMode", ResizeMode.NoResize }
						} );

						// Creation runs on the thread pool so the UI stays responsive. The
						// progress window's cancel command can stop it through the token, and a
						// cancellation surfaces as an exception caught below.
						var dtm = await Task.Run( async () =>
						{
							var dtm = await dtmService.CreateDtmAsync( dtmCreationSpec, progressVM.Progress, cancellationToken );

							return dtm;
						}, cancellationToken );

						// Runs after the await, back on the caller's context, and only when
						// creation finished without throwing.
						dtmService.AddDtm( dtm );
					}
					finally
					{
						progressVM?.Dispose();
					}
				}
			}
			catch ( Exception e )
			{
				// GetBaseException reports the innermost error, so a failure wrapped by the task
				// still shows its root message.
				MessageBox.Show( e.GetBaseException().Message );
				return;
			}
		}
	}
}
