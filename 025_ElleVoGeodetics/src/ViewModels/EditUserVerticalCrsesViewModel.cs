/*
 * Lets the user browse, create, edit, save and delete user-defined vertical CRS rows in the EPSG
 * database whose codes lie in the user range. The constructor loads those rows and selects the
 * first one. Setting CoordRefSystem reloads the full CRS by code and builds a fresh
 * EditVerticalCrsViewModel for it. Adding and saving both go through SaveCrs, which commits the
 * editor into the model and inserts or updates the single CRS row with the editor's name and
 * today's date. Removal deletes only the CRS row, and it is blocked while the current geodesy
 * offers that CRS among its vertical systems.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;
using ElleVo.Framework;
using ElleVo.Geodetics.Conversions;
using ElleVo.Geodetics.LocalizedResources;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    public class EditUserVerticalCrsesViewModel : ViewModelBase
    {
        #region Private fields
        /// <summary>
        /// Only CanRemoveCrs reads this, to stop deletion of a vertical CRS that the current
        /// geodesy makes available.
        /// </summary>
        private readonly IGeodesy geodesy;
        private epsg_coordinatereferencesystem coordRefSystem;
        private EditVerticalCrsViewModel editVerticalCrsVM;
        private CoordinateReferenceSystemViewModel selectedCoordRefSystemVM;
        #endregion

        #region Constructors
        public EditUserVerticalCrsesViewModel(IGeodesy geodesy)
        {
            this.geodesy = geodesy;

            UserCoordRefSystems = new ObservableCollection<epsg_coordinatereferencesystem>();

            using (var epsgDb = EPSGContextFactory.EpsgContext())
            {
                // Selects only rows of kind "vertical" whose code lies in the inclusive user
                // range.
                var epsgCoordRefSystems = epsgDb.epsg_coordinatereferencesystems.Where(
                    c => c.coord_ref_sys_kind == "vertical" &&
                                c.coord_ref_sys_code >= EPSGEntities.MinUserCrsCode && c.coord_ref_sys_code <= EPSGEntities.MaxUserCrsCode);

                // The first row that adds without throwing becomes the selection, and later rows
                // are only appended. An exception on any row is ignored and loading continues.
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
        /// A non-null value reloads the CRS by code, then rebuilds SelectedCoordRefSystemVM before
        /// EditVerticalCrsVM, which is built on it. A null value leaves both as they were and
        /// collapses ShowDetails.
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

                        EditVerticalCrsVM = new EditVerticalCrsViewModel(SelectedCoordRefSystemVM.CoordRefSystem);
                    }
                RaisePropertyChanged(nameof(CoordRefSystem));
                RaisePropertyChanged(nameof(ShowDetails));
            }
        }

        public EditVerticalCrsViewModel EditVerticalCrsVM
        {
            get => editVerticalCrsVM;

            set
            {
                editVerticalCrsVM = value;

                RaisePropertyChanged(nameof(EditVerticalCrsVM));
            }
        }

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

        #endregion

        #region Commands

        #region AddCRSCommand
        public ICommand AddCRSCommand => new RelayCommand(param => AddCRS(), param => CanAddCRS);

        /// <summary>
        /// Creates a vertical-offset CRS under the next user code, saves it through SaveCrs, and
        /// reads it back by code. Only a row found there is listed and selected, so a save failure,
        /// which is only traced, adds nothing.
        /// </summary>
        void AddCRS()
        {
            var newCrsCode = CoordinateReferenceSystem.GetNewUserCrsCode();

            // Make a vertical offset CRS
            var crs = new CoordinateReferenceSystem(
                CoordinateReferenceSystem.InitialCoordOpMethod.VerticalOffset, newCrsCode);

            var editVerticalCrsViewModel = new EditVerticalCrsViewModel(crs);

            SaveCrs(crs, editVerticalCrsViewModel);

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

        bool CanAddCRS => true;
        #endregion AddCRSCommand

        #region RemoveCRSCommand
        public ICommand RemoveCRSCommand => new RelayCommand(param => RemoveCrs(), param => CanRemoveCrs);

        /// <summary>
        /// After a Yes, this deletes just the CRS row, removes it from the list and selects the
        /// first remaining row, or null when none remain. Exceptions, including First finding no
        /// matching row, are traced, and the list update is then skipped.
        /// </summary>
        void RemoveCrs()
        {
            try
            {
                var result = ElleVo.Framework.MessageBox.Show($"{string.Format(Strings.RemoveCRSPromptMessage, $"{coordRefSystem.coord_ref_sys_name}, {coordRefSystem.coord_ref_sys_code}")}\n{Strings.RemoveCRSFromDBPromptMessage}",
                    Strings.RemoveCRSPromptCaption, ElleVo.Framework.MessageBoxButton.YesNo);

                if (result == ElleVo.Framework.MessageBoxResult.Yes)
                {
                    // The CRS exists in the current geodesy as an available CRS and will be excluded by virtue of being deleted.
                    using (var epsgDb = EPSGContextFactory.EpsgContext())
                    {
                        // Delete CRS
                        var epsgCoordinateReferenceSystem = epsgDb.epsg_coordinatereferencesystems.First(
                            c => c.coord_ref_sys_code == coordRefSystem.coord_ref_sys_code);

                        epsgDb.epsg_coordinatereferencesystems.Remove(epsgCoordinateReferenceSystem);

                        epsgDb.SaveChanges();

                        Trace.WriteLine($"Removed CRS {epsgCoordinateReferenceSystem.coord_ref_sys_name} ({epsgCoordinateReferenceSystem.coord_ref_sys_code})");
                    }

                    UserCoordRefSystems.Remove(coordRefSystem);

                    CoordRefSystem = UserCoordRefSystems.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Remove CRS exception. {e.Message}");
            }
        }

        /// <summary>
        /// The geodesy check compares codes against every vertical CRS the geodesy makes available.
        /// </summary>
        public bool CanRemoveCrs => coordRefSystem != null && // Must have something to remove
            !geodesy.AvailableVerticalCrs.Any(c => c.CrsCode == coordRefSystem.coord_ref_sys_code); // CRS is not part of current geodesy
        #endregion RemoveCRSCommand

        #region SaveCommand
        /// <summary>
        /// Enabled on the same condition as Save.
        /// </summary>
        public ICommand RevertCommand => new RelayCommand(param => Revert(), param => CanSave);

        void Revert()
        {

        }

        public ICommand SaveCommand => new RelayCommand(param => Save(), param => CanSave);

        /// <summary>
        /// Saving is enabled only while the vertical editor reports unsaved changes.
        /// </summary>
        bool CanSave => editVerticalCrsVM != null && editVerticalCrsVM.HasChanges();
        
        /// <summary>
        /// Unlike AddCRS, this does not set CoordRefSystem again after writing, so the current
        /// editor instance stays bound.
        /// </summary>
        void Save()
        {
            SaveCrs();
        }
        void SaveCrs()
        {
            SaveCrs(SelectedCoordRefSystemVM.CoordRefSystem, EditVerticalCrsVM);
        }

        /// <summary>
        /// Commits the editor into the model. It then inserts the CRS row from the model if its
        /// code is absent, or otherwise updates the stored row in place. The editor's name and
        /// today's date are set, and one SaveChanges writes it all. No coordinate operation or
        /// parameter values are written here, and exceptions are traced by their innermost message.
        /// </summary>
        void SaveCrs(CoordinateReferenceSystem coordRefSystem, EditVerticalCrsViewModel editVerticalCrsViewModel)
        {
            try
            {
                // Save the results of edit
                editVerticalCrsViewModel.SaveChanges();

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
                    epsgCoordinateReferenceSystem.coord_ref_sys_name = editVerticalCrsViewModel.Name;
                    epsgCoordinateReferenceSystem.revision_date = DateTime.Now.Date;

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
