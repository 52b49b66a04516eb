/*
 * Lets the user browse, create, edit, save and delete user-defined non-vertical CRS rows that are
 * stored in the EPSG database with codes in the user range. The constructor loads those rows into
 * UserCoordRefSystems and selects the first one. Setting CoordRefSystem reloads the full CRS from
 * the database, picks a Transverse Mercator or Lambert editor as ProjectionVM, and builds a
 * SearchCrsViewModel seeded with the CRS's source geographic code. Save writes the CRS row, its
 * coordinate operation and its parameter values through SaveCrs. SaveSourceGeo then stores a newly
 * chosen source geographic CRS and selects the row again. Each database step opens its own
 * short-lived EPSG context.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;
using ElleVo.Framework;
using ElleVo.Geodetics.Conversions;
using ElleVo.Geodetics.LocalizedResources;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    public class EditUserProjectedCrsViewModel : ViewModelBase
    {
        #region Private fields
        /// <summary>
        /// Only CanRemoveCrs reads this, to stop deletion of a CRS that the current geodesy's
        /// horizontal systems use.
        /// </summary>
        private readonly IGeodesy geodesy;
        /// <summary>
        /// The EPSG row currently selected. It is null when the user range holds no non-vertical
        /// CRS, which collapses ShowDetails and disables removal.
        /// </summary>
        private epsg_coordinatereferencesystem coordRefSystem;
        private CoordinateReferenceSystemViewModel selectedCoordRefSystemVM;
        #endregion

        #region Constructors
        public EditUserProjectedCrsViewModel(IGeodesy geodesy)
        {
            this.geodesy = geodesy;

            UserCoordRefSystems = new ObservableCollection<epsg_coordinatereferencesystem>();

            using (var epsgDb = EPSGContextFactory.EpsgContext())
            {
                // The query runs lazily when the foreach enumerates it, inside the using block
                // while the context is still open. Codes must lie between
                // EPSGEntities.MinUserCrsCode and MaxUserCrsCode, inclusive.
                var epsgCoordRefSystems = epsgDb.epsg_coordinatereferencesystems
                    .Where(c => c.coord_ref_sys_kind != "vertical" &&
                                c.coord_ref_sys_code >= EPSGEntities.MinUserCrsCode && c.coord_ref_sys_code <= EPSGEntities.MaxUserCrsCode);

                // The first row that adds without throwing becomes the selection; later rows see a
                // non-null CoordRefSystem and are only appended. An exception on any row is
                // swallowed and the loop moves on to the next row.
                foreach (var coordRefSystem in epsgCoordRefSystems)
                    try
                    {
                        UserCoordRefSystems.Add(coordRefSystem);
                        if (CoordRefSystem == null)
                            CoordRefSystem = coordRefSystem;
                    }
                    catch
                    {
                    }
            }
        }
        #endregion Constructors

        #region Public properties
        public ObservableCollection<epsg_coordinatereferencesystem> UserCoordRefSystems { get; set; }

        /// <summary>
        /// A non-null value reloads the full CRS by code rather than using the row directly. It
        /// then rebuilds SelectedCoordRefSystemVM, ProjectionVM and SearchCrsVM in that order,
        /// because the last two read SelectedCoordRefSystemVM.CoordRefSystem. A null value leaves
        /// the three view models as they were and only raises the notifications, so ShowDetails
        /// becomes Collapsed.
        /// </summary>
        public epsg_coordinatereferencesystem CoordRefSystem
        {
            get => coordRefSystem;

            set
            {
                coordRefSystem = value;

                if (coordRefSystem != null)
                    using (var epsgDb = EPSGContextFactory.EpsgContext())
                    {
                        var initCoordRefSystem = CoordinateReferenceSystem.Create(epsgDb, coordRefSystem.coord_ref_sys_code);

                        SelectedCoordRefSystemVM = new CoordinateReferenceSystemViewModel(initCoordRefSystem);

                        // Only Transverse Mercator and Lambert two-parallel methods get an editor;
                        // for any other method ProjectionVM is cleared.
                        var coordOp = SelectedCoordRefSystemVM.CoordRefSystem.ProjectionCoordOp.CoordOpMethod;

                        // This is cleared before the type tests, which also covers a null method;
                        // without a projection editor, CanSave depends only on SearchCrsVM.
                        ProjectionVM = null;

                        if (coordOp != null)
                            if (coordOp is TransverseMercator)
                                ProjectionVM = new TransverseMercatorViewModel(SelectedCoordRefSystemVM.CoordRefSystem.ProjectionCoordOp);
                            else if (coordOp is LambertTwoStandardParallels)
                                ProjectionVM = new LambertTwoStandardParallelsViewModel(SelectedCoordRefSystemVM.CoordRefSystem.ProjectionCoordOp);

                        // Requires the loaded CRS to have a source geographic code, since .Value
                        // on an empty nullable throws. The search starts on that code among 2D
                        // geographic CRSes, and CanSave compares the user's later choice against
                        // it.
                        SearchCrsVM = new SearchCrsViewModel(SelectedCoordRefSystemVM.CoordRefSystem.source_geogcrs_code.Value, CrsGroupsTypes.Geographic2D);

                    }
                RaisePropertyChanged(nameof(CoordRefSystem));
                RaisePropertyChanged(nameof(ShowDetails));
            }
        }

        /// <summary>
        /// Raised from the CoordRefSystem setter, because this property has no setter of its own.
        /// </summary>
        public Visibility ShowDetails => coordRefSystem == null ? Visibility.Collapsed : Visibility.Visible;

        public CoordinateReferenceSystemViewModel SelectedCoordRefSystemVM
        {
            get => selectedCoordRefSystemVM;
            set
            {
                selectedCoordRefSystemVM = value;
                RaisePropertyChanged(nameof(SelectedCoordRefSystemVM));
            }
        }

        ProjectionViewModel projectionVM;
        public ProjectionViewModel ProjectionVM
        {
            get => projectionVM;
            set
            {
                projectionVM = value;
                RaisePropertyChanged(nameof(ProjectionVM));
            }
        }

        SearchCrsViewModel searchCrsVM;
        public SearchCrsViewModel SearchCrsVM
        {
            get => searchCrsVM;
            private set
            {
                searchCrsVM = value;
                RaisePropertyChanged(nameof(SearchCrsVM));
            }
        }

        #endregion

        #region Commands

        #region AddTransverseMercatorCommand
        /// <summary>
        /// A new RelayCommand is built on each read of the property, and its can-execute is always
        /// true.
        /// </summary>
        public ICommand AddTransverseMercatorCommand => new RelayCommand(param => AddTransverseMercator(), param => CanAddTransverseMercator);

        /// <summary>
        /// Gets the next user code, builds a Transverse Mercator CRS and saves it through the same
        /// SaveCrs used for edits, then reads the row back by code. The row is appended and
        /// selected only if it is found, so a save failure, which SaveCrs only traces, leaves the
        /// list unchanged.
        /// </summary>
        void AddTransverseMercator()
        {
            var newCrsCode = CoordinateReferenceSystem.GetNewUserCrsCode();

            // Make a Transverse Mercator projected CRS
            var transverseMercatorCrs = new CoordinateReferenceSystem(
                CoordinateReferenceSystem.InitialCoordOpMethod.TransverseMercator, newCrsCode);

            // SaveCrs takes the name, length unit and parameter values from an editor, so a fresh
            // CRS needs one too.
            var transverseMercatorViewModel = new TransverseMercatorViewModel(transverseMercatorCrs.ProjectionCoordOp);

            SaveCrs(transverseMercatorCrs, transverseMercatorViewModel);

            using (var epsgDb = EPSGContextFactory.EpsgContext())
            {
                var newEpsgCrs = epsgDb.epsg_coordinatereferencesystems.Where(
                    c => c.coord_ref_sys_code == newCrsCode).FirstOrDefault();

                if (newEpsgCrs != null)
                {
                    try
                    {
                        UserCoordRefSystems.Add(newEpsgCrs);

                        // Set the current CoordRefSystem, which triggers the view model updates
                        CoordRefSystem = newEpsgCrs;
                    }
                    catch
                    {
                    }
                }
            }
        }

        bool CanAddTransverseMercator => true;
        #endregion AddTransverseMercatorCommand

        #region AddLambertTwoParallelCommand
        public ICommand AddLambertTwoParallelCommand => new RelayCommand(param => AddLambertTwoParallel(), param => CanAddLambertTwoParallel);

        /// <summary>
        /// Follows the same sequence as AddTransverseMercator, but the new CRS starts with the
        /// Lambert two-standard-parallel method and gets the matching editor.
        /// </summary>
        void AddLambertTwoParallel()
        {
            var newCrsCode = CoordinateReferenceSystem.GetNewUserCrsCode();

            // Make a Lambert Two Parallel projected CRS
            var transverseMercatorCrs = new CoordinateReferenceSystem(
                CoordinateReferenceSystem.InitialCoordOpMethod.LambertTwoStandardParallels, newCrsCode);

            var lambertTwoParallelsViewModel = new LambertTwoStandardParallelsViewModel(transverseMercatorCrs.ProjectionCoordOp);

            SaveCrs(transverseMercatorCrs, lambertTwoParallelsViewModel);

            using (var epsgDb = EPSGContextFactory.EpsgContext())
            {
                var newEpsgCrs = epsgDb.epsg_coordinatereferencesystems.Where(
                    c => c.coord_ref_sys_code == newCrsCode).FirstOrDefault();

                if (newEpsgCrs != null)
                {
                    try
                    {
                        UserCoordRefSystems.Add(newEpsgCrs);

                        // Set the current CoordRefSystem, which triggers the view model updates
                        CoordRefSystem = newEpsgCrs;
                    }
                    catch
                    {
                    }
                }
            }
        }

        bool CanAddLambertTwoParallel => true;
        #endregion AddLambertTwoParallelCommand

        #region RemoveCoordRefSystemCommand
        public ICommand RemoveCoordRefSystemCommand => new RelayCommand(param => RemoveCrs(), param => CanRemoveCrs);

        /// <summary>
        /// After a Yes, this deletes the projection's parameter values, its coordinate operation
        /// and the CRS row, then drops the row from the list and selects the first remaining one.
        /// Any exception, including First finding no matching row, is traced; if it occurs before
        /// the list update, the list stays as it was.
        /// </summary>
        void RemoveCrs()
        {
            try
            {
                var result = ElleVo.Framework.MessageBox.Show($"{string.Format(Strings.RemoveCRSPromptMessage, $"{coordRefSystem.coord_ref_sys_name}, {coordRefSystem.coord_sys_code}")}\n{Strings.RemoveCRSFromDBPromptMessage}",
                    Strings.RemoveCRSPromptCaption, ElleVo.Framework.MessageBoxButton.YesNo);

                if (result == ElleVo.Framework.MessageBoxResult.Yes)
                {
                    // The CRS exists in the current geodesy as an available CRS and will be excluded by virtue of being deleted.
                    using (var epsgDb = EPSGContextFactory.EpsgContext())
                    {
                        // Delete CRS
                        var epsgCoordinateReferenceSystem = epsgDb.epsg_coordinatereferencesystems.First(
                            c => c.coord_ref_sys_code == coordRefSystem.coord_ref_sys_code);

                        // Delete coord op param values
                        var epsgCoordOpParamValues = epsgDb.epsg_coordoperationparamvalues.Where(
                            p => p.coord_op_code == epsgCoordinateReferenceSystem.projection_conv_code);

                        epsgDb.epsg_coordoperationparamvalues.RemoveRange(epsgCoordOpParamValues);

                        // Delete Coord op
                        var epsgCoordOperation = epsgDb.epsg_coordoperations.Where(
                            co => co.coord_op_code == epsgCoordinateReferenceSystem.projection_conv_code).FirstOrDefault();

                        epsgDb.epsg_coordoperations.Remove(epsgCoordOperation);

                        epsgDb.epsg_coordinatereferencesystems.Remove(epsgCoordinateReferenceSystem);

                        // A single SaveChanges commits all three deletions together.
                        epsgDb.SaveChanges();

                        Trace.WriteLine($"Removed CRS {epsgCoordinateReferenceSystem.coord_ref_sys_name} ({epsgCoordinateReferenceSystem.coord_ref_sys_code})");
                    }

                    UserCoordRefSystems.Remove(coordRefSystem);

                    // Selecting the first remaining row rebuilds the editors; with an empty list
                    // this sets null and hides the details.
                    CoordRefSystem = UserCoordRefSystems.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Remove CRS exception. {e.Message}");
            }
        }

        /// <summary>
        /// The geodesy check compares codes, so a different instance of the same CRS still blocks
        /// removal.
        /// </summary>
        public bool CanRemoveCrs => coordRefSystem != null && // Must have something to remove
            !geodesy.HorizontalSystems.Any(c => c.CrsCode == coordRefSystem.coord_ref_sys_code); // CRS is not part of current geodesy
        #endregion RemoveCoordRefSystemCommand

        #region SaveCommand
        /// <summary>
        /// Revert shares CanSave, so it is enabled only while something is unsaved.
        /// </summary>
        public ICommand RevertCommand => new RelayCommand(param => Revert(), param => CanSave);

        /// <summary>
        /// Asks the projection editor to restore its values. It then rebuilds the search from the
        /// stored source geographic code, which discards a pending choice and turns CanSave's
        /// second clause false.
        /// </summary>
        void Revert()
        {
            projectionVM?.RevertChanges();
            SearchCrsVM = new SearchCrsViewModel(SelectedCoordRefSystemVM.CoordRefSystem.source_geogcrs_code.Value,
                                        CrsGroupsTypes.Geographic2D);
        }

        public ICommand SaveCommand => new RelayCommand(param => Save(), param => CanSave);

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so saving is allowed when the projection editor
        /// reports changes, or when a search choice exists whose code differs from the stored
        /// source code. Example: with a stored source of 5000 and a choice of 5001, this is true
        /// even with no projection edits.
        /// </summary>
        bool CanSave => 
            projectionVM != null && projectionVM.HasChanges() || 
            SearchCrsVM != null && SearchCrsVM.SelectedCrs != null && SearchCrsVM.SelectedCrs.coord_ref_sys_code != SelectedCoordRefSystemVM.CoordRefSystem.source_geogcrs_code;

        /// <summary>
        /// The projection data is written first. SaveSourceGeo then updates the same row and
        /// re-sets CoordRefSystem, which rebuilds ProjectionVM and SearchCrsVM from the database.
        /// </summary>
        void Save()
        {
            SaveCrs();
            SaveSourceGeo();
        }

        /// <summary>
        /// Returns early when no search choice exists. Otherwise it writes the chosen code and
        /// today's date to the stored row, then makes that freshly saved row the selection. It runs
        /// on every Save, even when the choice equals the stored code.
        /// </summary>
        void SaveSourceGeo()
        {
            if (SearchCrsVM.SelectedCrs == null)
                return;
            try
            {
                // The CRS exists in the current geodesy as an available CRS and will be replaced by the new version.
                using (var epsgDb = EPSGContextFactory.EpsgContext())
                {
                    var epsgCoordinateReferenceSystem = epsgDb.epsg_coordinatereferencesystems.FirstOrDefault(
                        c => c.coord_ref_sys_code == coordRefSystem.coord_ref_sys_code);

                    if (epsgCoordinateReferenceSystem != null)
                    {
                        epsgCoordinateReferenceSystem.source_geogcrs_code = SearchCrsVM.SelectedCrs.coord_ref_sys_code;
                        epsgCoordinateReferenceSystem.revision_date = DateTime.Now.Date;
                                                
                        epsgDb.SaveChanges();

                        // The old row instance is swapped in the list for the one just saved, so
                        // the list and the selection hold the same instance. If the old row isn't
                        // in the list, only the selection changes.
                        var index = UserCoordRefSystems.IndexOf(coordRefSystem);
                        if (index >= 0)
                            UserCoordRefSystems[index] = epsgCoordinateReferenceSystem;

                        CoordRefSystem = epsgCoordinateReferenceSystem;
                    }
                }
            }
            catch(Exception e)
            {
                Trace.WriteLine($"Save SourceGeo exception. {e.Message}");
            }
        }
        /// <summary>
        /// Saves the loaded CRS with the current projection editor.
        /// </summary>
        void SaveCrs()
        {
            SaveCrs(SelectedCoordRefSystemVM.CoordRefSystem, ProjectionVM);
        }

        /// <summary>
        /// Commits the editor into the CRS model, upserts the CRS row and the coordinate operation,
        /// and replaces all of the operation's parameter values, all in one SaveChanges. New rows
        /// come from the model's Get methods, while existing ones are updated in place. Any
        /// exception is traced by its innermost message and nothing is stored, though the editor's
        /// own SaveChanges may already have run.
        /// </summary>
        void SaveCrs(CoordinateReferenceSystem coordRefSystem, ProjectionViewModel projectionViewModel)
        {
            try
            {
                // Save the results of edit
                projectionViewModel.SaveChanges();

                using (var epsgDb = EPSGContextFactory.EpsgContext())
                {
                    // Crs First
                    var epsgCoordinateReferenceSystem = epsgDb.epsg_coordinatereferencesystems.FirstOrDefault(
                        c => c.coord_ref_sys_code == coordRefSystem.coord_ref_sys_code);

                    if (epsgCoordinateReferenceSystem == null)
                    {
                        epsgCoordinateReferenceSystem = coordRefSystem.GetEpsgCoordinateReferenceSystem();
                         
                        epsgDb.epsg_coordinatereferencesystems.Add(epsgCoordinateReferenceSystem);
                    }
                    else
                    {
                        coordRefSystem.UpdateEpsgCoordinateReferenceSystem(epsgCoordinateReferenceSystem);
                    }

                    // Update generic CRS attribute values
                    epsgCoordinateReferenceSystem.coord_ref_sys_name = projectionViewModel.Name;
                    epsgCoordinateReferenceSystem.revision_date = DateTime.Now.Date;

                    // For any other unit, coord_sys_code keeps whatever the create or update step
                    // set.
                    switch (projectionViewModel.Projected2DUoM)
                    {
                        case LengthUnit.Metre:
                            epsgCoordinateReferenceSystem.coord_sys_code = 4400; // EPSG code for Cartesian 2D with axes units: Meter (m)
                            break;
                        case LengthUnit.Foot:
                            epsgCoordinateReferenceSystem.coord_sys_code = 4495; // EPSG code for Cartesian 2D with axes units: Foot (ft)
                            break;
                        case LengthUnit.UsSurveyFoot:
                            epsgCoordinateReferenceSystem.coord_sys_code = 4497; // EPSG code for Cartesian 2D with axes units: US Survey Foot (US ft)
                            break;
                    }

                    // Then coordinate operation
                    var projectionCoordOp = coordRefSystem.ProjectionCoordOp;

                    var existingCoordOperation = epsgDb.epsg_coordoperations.Where(
                        co => co.coord_op_code == projectionCoordOp.coord_op_code).FirstOrDefault();

                    // A new operation takes the editor's name; an existing one keeps whatever its
                    // Update method leaves.
                    if (existingCoordOperation == null)
                    {
                        existingCoordOperation = projectionCoordOp.GetEpsgCoordOperation();

                        existingCoordOperation.coord_op_name = projectionViewModel.Name;

                        epsgDb.epsg_coordoperations.Add(existingCoordOperation);
                    }
                    else
                    {
                        projectionCoordOp.UpdateEpsgCoordOperation(existingCoordOperation);
                    }

                    var existingCoordOpParamValues = epsgDb.epsg_coordoperationparamvalues.Where(
                        p => p.coord_op_code == existingCoordOperation.coord_op_code);

                    // The old values are removed before the new set is added, so parameters the
                    // editor dropped do not linger. Both changes commit in the SaveChanges below.
                    epsgDb.epsg_coordoperationparamvalues.RemoveRange(existingCoordOpParamValues);

                    // The new values are keyed by the operation's code, which for an existing
                    // operation is the code already stored.
                    var coordOperationParamValues = projectionViewModel.MapProjection.GetEpsgParamValues(existingCoordOperation.coord_op_code);

                    epsgDb.epsg_coordoperationparamvalues.AddRange(coordOperationParamValues);

                    epsgDb.SaveChanges();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.GetBaseException().Message);
            }
        }
        #endregion SaveCommand

        #endregion Commands
    }
}
