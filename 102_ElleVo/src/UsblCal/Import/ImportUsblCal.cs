/*
 * Imports a USBL calibration, either from files picked in an open-file dialog or from a
 * calibration already stored in one of the on-demand databases. For a file import, Import shows a
 * progress window, creates a new database named from the current UTC time, and builds an empty
 * finalized calibration bound to that database through the factory. It then passes the chosen
 * files to an importer picked by the parameter string. The "wf" and "hipap" paths save that seed
 * calibration first, let the importer fill it, then reload it with its stations, sessions,
 * reference systems and beacons to build the returned object. The "custom" path first runs a
 * two-page wizard that defines the delimited columns. LoadCalFromDb lists the stored calibrations,
 * hides any in a database the calibration service already uses, and loads the selected one through
 * that service.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Time;
using static ElleVo.Common.Units.Length;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.RemoteControl.Grpc.Services;
using ElleVo.UsblCal.DataAbstractionLayer;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DataModel = ElleVo.DataArchive.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using DataArchive = ElleVo.DataArchive.Models;

namespace ElleVo.UsblCal.Import
{
    partial class ImportUsblCal
    {
        public static async Task<UsblCalibration> Import(IOnDemandDatabaseService databaseService, string parameter, IUsblCalibrationService calService)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Title = "Choose Usbl Calibration File to Import";
            dlg.InitialDirectory = Config.LocalWorkingProjectFolder;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.ReadOnlyChecked = true;
            dlg.ValidateNames = true;
            dlg.Multiselect = true;

            // The parameter picks the file filter; "loadfromdb" returns here before any dialog,
            // and other values leave the filter at its default.
            if (parameter == "wf")
            {
                dlg.Filter = "Winfrog Cal Files (*.cal)|*.cal";
            }
            else if (parameter == "hipap")
            {
                dlg.Filter = "Hipap Calibration Files (*.txt)|*.txt";
            }
            else if (parameter == "custom")
            {
                dlg.Filter = "All Files (*.*)|*.*";
            }
            else if (parameter == "loadfromdb")
            {
                return await LoadCalFromDb(databaseService, calService);
            }


            // A cancelled dialog or an empty selection returns null before any database is
            // created.
            if (dlg.ShowDialog() != true || !dlg.FileNames.Any()) return null;

            // The token from this source goes to the importers, and the CancelCommand on the
            // progress window cancels it; the source is disposed when the import ends.
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                var cancellationToken = cancellationTokenSource.Token;

                var cancelCommand = new CancelCommand(cancellationTokenSource);
                var progressVM = new ProgressDialogViewModel(cancellationToken, cancelCommand)
                {
                    DisplayName = "Importing calibration"
                };
                var windowMgr = IoC.Get<IWindowManager>();

                // ShowWindow opens the progress window without blocking, so the import carries on
                // while it is shown; Invoke runs the call on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    windowMgr.ShowWindow(progressVM, null, new Dictionary<string, object> { { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize } });
                });

                try
                {
                    await Task.Delay(100);

                    // The timestamp makes the name differ between imports, so each file import
                    // writes into a fresh database rather than an existing one.
                    var dbName = TimeController.UtcNow.ToSafeFileNameDateTimeString() + "_UsblCal";
                    progressVM.Progress.Report("Creating database for calibration import " + dbName);
                    var odDatabase = await DbCalibration.CreateDatabaseAsync(databaseService, dbName, "USBL Database");
                    progressVM.Progress.Report("Database Created");

                    var config = new UsblCalProcessingConfig();
                    // The factory is bound to the new database's Id, so every calibration it
                    // creates here, including the one rebuilt after import, belongs to that
                    // database.
                    LocalUsblCalFactory factory = new LocalUsblCalFactory(databaseService, odDatabase.Id);

                    // IsFinalized is set before Create, so the calibration is built from the
                    // finalized config.
                    config.IsFinalized = true;
                    UsblCalibration calibration = factory.Create(config);

                    // The data service is disposed on every exit from this block, including the
                    // returns inside it.
                    using (IQueryableDataService dataService = databaseService.CreateDataService(odDatabase.Id))
                    {
                        #region Custom Format settings

                        var wizardWindow = IoC.Get<WizardWindow>();
                        wizardWindow.DisplayName = "Import USBL Cal";
                        ImportSettings importSettings = null;
                        CustomSettings importSettings2 = null;

                        if (parameter == "custom")
                        {
                            // Maps the unit names "foot" and "metre" to their capitalized forms
                            // for the field definitions, e.g. "metre" becomes "Metre"; any other
                            // name passes through unchanged.
                            var elevationUnit = ElevationUnit.Name switch
                            {
                                "foot" => "Foot",
                                "metre" => "Metre",
                                _ => ElevationUnit.Name,
                            };
                            var distanceUnit = DistanceUnit.Name switch
                            {
                                "foot" => "Foot",
                                "metre" => "Metre",
                                _ => DistanceUnit.Name,
                            };
                            // Only "metre" is remapped for projected coordinates; other names are
                            // kept as they are.
                            var projectedUnit = Projected2DUnit.Name switch
                            {
                                "metre" => "Metre",
                                _ => Projected2DUnit.Name,
                            };
                            importSettings = new ImportSettings();
                            importSettings.Types = ImportCustomData.GetCustomTypes();
                            // Sixteen default columns are defined in this order: time, date,
                            // reference E/N/elevation, observed range, travel time, roll, pitch,
                            // heading, beacon E/N/elevation, dX, dY, dZ. Several share a
                            // FieldType, so only the Name tells them apart.
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Time) { UnitName = "HH:mm:ss", Name = LocalizedResources.Strings.Time });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Date) { UnitName = "dd/MM/yyyy", Name = LocalizedResources.Strings.Date });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Projected2DE) { UnitName = projectedUnit, Name = LocalizedResources.Strings.ReferenceEasting });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Projected2DN) { UnitName = projectedUnit, Name = LocalizedResources.Strings.ReferenceNorthing });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Elevation) { UnitName = elevationUnit, Name = LocalizedResources.Strings.ReferenceElevation });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Distance) { UnitName = distanceUnit, Name = LocalizedResources.Strings.ObservedRange });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.TraveTime) { Name = LocalizedResources.Strings.TravelTime });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.VesselRoll) { UnitName = "degree", Name = LocalizedResources.Strings.VesselRoll });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.VesselPitch) { UnitName = "degree", Name = LocalizedResources.Strings.VesselPitch });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.VesselHeading) { UnitName = "degree", Name = LocalizedResources.Strings.VesselHeading });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Projected2DE) { UnitName = projectedUnit, Name = LocalizedResources.Strings.BeaconEasting });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Projected2DN) { UnitName = projectedUnit, Name = LocalizedResources.Strings.BeaconNorthing });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Elevation) { UnitName = elevationUnit, Name = LocalizedResources.Strings.BeaconElevation });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Distance) { UnitName = distanceUnit, Name = LocalizedResources.Strings.dX });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Distance) { UnitName = distanceUnit, Name = LocalizedResources.Strings.dY });
                            importSettings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Distance) { UnitName = distanceUnit, Name = LocalizedResources.Strings.dZ });

                            // Each wizard page edits one settings object: the first holds the
                            // column definitions and the second holds importSettings2.
                            wizardWindow.Pages.Add(new CustomImportSettingsViewModel(importSettings));
                            importSettings2 = new CustomSettings();
                            wizardWindow.Pages.Add(new CustomImportSettings2ViewModel(importSettings2));
                            var success = DialogHelper.ShowDialog(wizardWindow, null, new Dictionary<string, object> { { "Ownder", Application.Current.MainWindow }, { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize }, { "SizeToContent", SizeToContent.WidthAndHeight } });
                            // The pages write their edits back into the two settings objects only
                            // when the wizard succeeds; otherwise null is returned, and the
                            // finally block still closes the progress window.
                            if (success == true)
                            {
                                foreach (var page in wizardWindow.Pages)
                                {
                                    page.Save();
                                }
                            }
                            else
                                return null;
                        }

                        #endregion

                        if (parameter == "wf")
                        {
                            // The seed calibration row is saved before the importer runs, so the
                            // importer works against a calibration that already exists in the
                            // database.
                            dataService.Context.UsblCalibrations.Add(calibration.Config.ToDb());
                            await dataService.Context.SaveChangesAsync();

                            progressVM.Progress.Report("Creating calibration from WF dataset");
                            // Only dlg.FileName, the first selected file, is read here, whereas
                            // the hipap path passes every selected file.
                            var wfCal = await ImportWFData.ImportWFCalFile(dlg.FileName, dataService, calibration, cancellationToken, progressVM.Progress);
                            var context = dataService.Context;
                            // The fresh database holds the single calibration added above, so the
                            // first row is taken as that calibration and updated from the
                            // importer's config.
                            context.UsblCalibrations.FirstOrDefault().UpdateDb(wfCal.Config);
                            await context.SaveChangesAsync();

                            // Stations with their sessions, reference systems and beacons are
                            // eager-loaded so that FromDb has the full graph; the factory then
                            // rebuilds the calibration from what was stored.
                            var calDB = (await context.UsblCalibrations
                                                        .Include(s => s.Stations.Select(t => t.Sessions))
                                                        .Include(s => s.ReferenceSystems)
                                                        .Include(s => s.Beacons)
                                                        .ToListAsync()).FirstOrDefault();
                            return factory.Create(calDB.FromDb());
                        }
                        else if (parameter == "mdb")
                        {
                            // This path uses neither the new database nor the seed calibration;
                            // the Fusion importer reads the file on its own.
                            return await ImportFusionMdbBoxinFile(dlg.FileName);
                        }
                        else if (parameter == "hipap")
                        {
                            dataService.Context.UsblCalibrations.Add(calibration.Config.ToDb());
                            await dataService.Context.SaveChangesAsync();

                            progressVM.Progress.Report("Creating calibration from APOS dataset");
                            // Unlike the wf path, all selected files are passed, so several APOS
                            // files can feed one calibration.
                            var calData = await ImportHipapData.ImportHipapDataFile(dlg.FileNames, dataService, calibration, cancellationToken, progressVM.Progress);
                            var context = dataService.Context;
                            context.UsblCalibrations.FirstOrDefault().UpdateDb(calData.Config);
                            await context.SaveChangesAsync();

                            var calDB = (await context.UsblCalibrations
                                                        .Include(s => s.Stations.Select(t => t.Sessions))
                                                        .Include(s => s.ReferenceSystems)
                                                        .Include(s => s.Beacons)
                                                        .ToListAsync()).FirstOrDefault();
                            return factory.Create(calDB.FromDb());
                        }
                        else if (parameter == "custom")
                        {
                            // After the seed row is saved, the custom importer's result is
                            // returned directly, without the reload done for wf and hipap.
                            dataService.Context.UsblCalibrations.Add(calibration.Config.ToDb());
                            await dataService.Context.SaveChangesAsync();

                            return await ImportCustomData.ImportCustom(dlg.FileNames, calibration, importSettings, importSettings2, dataService, cancellationToken, progressVM.Progress);
                        }
                        else if (dlg.FileName.EndsWith(".cas"))
                        {
                            return await ImportCasiusData.ImportCasiusDataFile(dlg.FileName, calibration);
                        }
                    }

                    // Reached when no branch above returned; the catch below reports the exception
                    // and rethrows it.
                    throw new NotImplementedException();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                    Framework.MessageBox.Show("Error in importing calibration");
                    throw;
                }
                finally
                {
                    // Runs on every exit, including the null return from a cancelled wizard, so
                    // the progress window is always closed.
                    progressVM.Progress.Report("Complete");
                    progressVM.TryClose();
                }
            }
        }

        /// <summary>
        /// Collects a reference to every calibration in every on-demand database, lets the user
        /// pick one whose database is not already loaded, and loads it through the service; returns
        /// null if the dialog is cancelled or nothing is chosen.
        /// </summary>
        private static async Task<UsblCalibration> LoadCalFromDb(IOnDemandDatabaseService databaseService, IUsblCalibrationService service)
        {
            List<CalDbReference> calDbReferences = new List<CalDbReference>();
            // A separate context is opened for each on-demand database, read into memory, and
            // disposed before the next database is opened.
            foreach (var database in databaseService.OnDemandDatabases)
            {
                var db = databaseService.GetOnDemandDatabase(database.Id);
                using (var onDemandContext = DataArchiveContext.Create(databaseService.ConnectionProvider, db.DatabaseName))
                {
                    var cals = await onDemandContext.UsblCalibrations.ToListAsync();
                    foreach (var cal in cals)
                    {
                        var name = cal.Name;
                        calDbReferences.Add(new CalDbReference(cal.Id, name, db));
                    }
                }
            }

            // Filtering is by DatabaseId, so one loaded calibration hides every calibration stored
            // in the same database.
            var existingDatabaseIds = service.UsblCalibrations.Select(s => s.DatabaseId).ToList();
            var vm = new SelectCalFromDatabaseViewModel(calDbReferences.Where(s => !existingDatabaseIds.Contains(s.DatabaseId)));
            var success = DialogHelper.ShowDialog(vm);
            if (success == true)
            {
                var selectedItem = vm.SelectedItem;
                // CalDbReference.None is the dialog's "no choice" entry and is treated the same as
                // no selection.
                if (selectedItem == null || selectedItem == CalDbReference.None)
                    return null;
                using (var onDemandContext = DataArchiveContext.Create(databaseService.ConnectionProvider, selectedItem.Database.DatabaseName))
                {
                    // The full graph is included so that FromDb can rebuild the stations,
                    // reference systems and beacons; FirstAsync throws if the Id is no longer
                    // present.
                    var calDb = await onDemandContext.UsblCalibrations
                        .Include(s => s.Stations.Select(t => t.Sessions))
                        .Include(s => s.ReferenceSystems)
                        .Include(s => s.Beacons)
                        .FirstAsync(s => s.Id == selectedItem.Id);
                    var calConfig = calDb.FromDb();
                    // The service receives the database Id together with the config, which links
                    // the loaded calibration to its database; the filter above relies on that link
                    // on later calls.
                    return await service.LoadAsync(selectedItem.DatabaseId, calConfig);
                }
            }

            // Reached only when the selection dialog was not confirmed.
            return null;
        }
    }
}
