/*
 * Edits one vertical CRS record: its name, coordinate system and datum, chosen from the
 * non-deprecated vertical rows of the EPSG database. RevertChanges, which the constructor also
 * calls, reloads both lists and the selections from the record. HasChanges compares the edits
 * against the record. SaveChanges copies them back onto the record object and writes to the
 * database only the datum, through SaveDatum. Choosing a datum whose code is in the user range
 * opens an EditVerticalDatumViewModel on a copy of it, and AddDatum allocates the lowest free user
 * datum code, stores a new vertical datum and selects it.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Common.Commands;
using ElleVo.EPSGModel;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Windows.Input;
using System.Data;
using System.Diagnostics;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    public class EditVerticalCrsViewModel : ViewModelBase
    {
        /// <summary>
        /// The record under edit; only SaveChanges writes to it.
        /// </summary>
        private CoordinateReferenceSystem verticalCrs;
        private Datum selectedDatum;
        private EditVerticalDatumViewModel editVerticalDatumVM;

        /// <summary>
        /// The first code GetNewDatumCode tries, and its result when no user datum exists yet.
        /// </summary>
        const int MinUserDatumCode = 40000;
        const int MaxUserDatumCode = 49999;

        /// <summary>
        /// The lists must exist before RevertChanges runs, because it clears and refills them.
        /// </summary>
        public EditVerticalCrsViewModel(CoordinateReferenceSystem verticalCrs)
        {
            this.verticalCrs = verticalCrs;

            CoordSystemList = new ObservableCollection<epsg_coordinatesystem>();
            DatumList = new ObservableCollection<Datum>();

            RevertChanges();
        }

        #region Bound Properties

        public string Name { get; set; }
        public ObservableCollection<epsg_coordinatesystem> CoordSystemList { get; set; }
        public epsg_coordinatesystem SelectedCoordSystem { get; set; }
        public ObservableCollection<Datum> DatumList { get; set; }

        /// <summary>
        /// A datum in the user code range gets an editor over a copy, so its name and origin edits
        /// leave the list item untouched until saved. Choosing another datum replaces the editor,
        /// and its unsaved edits are lost.
        /// </summary>
        public Datum SelectedDatum
        {
            get => selectedDatum;
            set
            {
                selectedDatum = value;
                RaisePropertyChanged(nameof(SelectedDatum));
                if (selectedDatum.datum_code >= EPSGEntities.MinUserCode && selectedDatum.datum_code <= EPSGEntities.MaxUserCode)
                {
                    // General Vertical Datum
                    EditVerticalDatumVM = new EditVerticalDatumViewModel(new Datum(selectedDatum));
                }
                else
                {
                    // nothing else available for editing
                    EditVerticalDatumVM = null;
                }
            }
        }

        // Used to determine if the EditVerticalDatumView should display anything
        public bool CanEditVerticalDatum
        {
            // Derived from EditVerticalDatumVM; assignments from bindings are ignored.
            get => EditVerticalDatumVM != null;
            set { } // Don't need outside access
        }

        /// <summary>
        /// Raises CanEditVerticalDatum as well, since that value follows this one.
        /// </summary>
        public EditVerticalDatumViewModel EditVerticalDatumVM
        {
            get => editVerticalDatumVM;
            set
            {
                editVerticalDatumVM = value;
                RaisePropertyChanged(nameof(EditVerticalDatumVM));
                RaisePropertyChanged(nameof(CanEditVerticalDatum));
            }
        }

        #endregion Bound Properties

        #region Commands

        #region Add Datum

        /// <summary>
        /// A new RelayCommand is built on every read of the property.
        /// </summary>
        public ICommand AddDatumCommand
        {
            get => new RelayCommand((param) => AddDatum(),
                                    (param) => CanAddDatum);
        }

        /// <summary>
        /// SaveDatum swallows its exceptions, so the datum is added to the list only after a fresh
        /// query confirms its row exists. Selecting the new datum then runs the SelectedDatum
        /// setter, which decides whether an editor is opened.
        /// </summary>
        void AddDatum()
        {
            int newDatumCode = GetNewDatumCode();
            Datum newDatum = new Datum(Datum.DatumTypes.Vertical, newDatumCode);

            // Add to the EPSG DataBase, otherwise the Maintain Coodinate Reference systems will fail
            SaveDatum(newDatum);

            using (EPSGEntities context = EPSGContextFactory.EpsgContext())
            {
                // This reads the datum table with the new code, so the datum is added to the list
                // only if it was stored.
                epsg_datum datum = (from c in context.epsg_datums
                                    where c.datum_code == newDatumCode
                                    select c).FirstOrDefault();
                if (datum != null)
                {
                    try
                    {
                        DatumList.Add(newDatum);
                        SelectedDatum = newDatum;
                    }
                    catch
                    {
                        // first try this prevents a System.NullReferenceException, don't know why
                    }
                }
            }
        }

        bool CanAddDatum => true;

        #endregion Add Datum

        #endregion Commands

        #region Public Methods

        /// <summary>
        /// True if the name, coordinate system code or datum code differs from the record.
        /// Otherwise the result comes from the datum editor, when one exists. Both selections must
        /// be non-null, as they are after RevertChanges finds the record's codes.
        /// </summary>
        public bool HasChanges()
        {
            if (Name == verticalCrs.coord_ref_sys_name &&
                SelectedCoordSystem.coord_sys_code == verticalCrs.coord_sys_code &&
                SelectedDatum.datum_code == verticalCrs.datum_code)
            {
                // Only other option is to check if there is a EditVerticalDatumVM with changes
                if (EditVerticalDatumVM != null && EditVerticalDatumVM.HasChanges())
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// The CRS values go onto the verticalCrs object only; this method writes nothing but the
        /// datum to the database.
        /// </summary>
        public void SaveChanges()
        {
            verticalCrs.coord_ref_sys_name = Name;
            verticalCrs.coord_sys_code = SelectedCoordSystem.coord_sys_code;
            verticalCrs.datum_code = SelectedDatum.datum_code;

            if (EditVerticalDatumVM != null && EditVerticalDatumVM.HasChanges())
            {
                // Passes the editor's own Datum object, so SaveDatum recognises it and also
                // applies the editor's name and origin.
                SaveDatum(EditVerticalDatumVM.Datum);
            }
        }

        /// <summary>
        /// Name and SelectedCoordSystem are plain properties, so their changes are raised by hand;
        /// SelectedDatum's setter raises its own and rebuilds the editor. If the record's code is
        /// not among the loaded rows, the earlier selection stays as it was.
        /// </summary>
        public void RevertChanges()
        {
            Name = verticalCrs.coord_ref_sys_name;
            RaisePropertyChanged(nameof(Name));

            CoordSystemList.Clear();
            DatumList.Clear();

            using (EPSGEntities context = EPSGContextFactory.EpsgContext())
            {
                // Filters on the literal type "vertical" and leaves out deprecated rows; the datum
                // query below does the same.
                var coordSys = context.epsg_coordinatesystems.Where(c => c.coord_sys_type == "vertical" && c.deprecated == false);
                foreach (var it in coordSys)
                {
                    CoordSystemList.Add(it);
                    if (it.coord_sys_code == verticalCrs.coord_sys_code)
                    {
                        SelectedCoordSystem = it;
                        RaisePropertyChanged(nameof(SelectedCoordSystem));
                    }
                }

                var datums = context.epsg_datums.Where(d => d.datum_type == "vertical" && d.deprecated == false);
                foreach (var it in datums)
                {
                    var newDatum = new Datum(it);
                    DatumList.Add(newDatum);
                    if (newDatum.datum_code == verticalCrs.datum_code)
                    {
                        SelectedDatum = newDatum;
                    }
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Inserts a row when none has this datum's code and otherwise updates the existing row.
        /// When the datum is the one the editor holds, the editor first commits its name and origin
        /// to the datum and also writes them to the row. The revision date is set to today. Any
        /// exception is only traced, so callers cannot tell that a save failed.
        /// </summary>
        void SaveDatum(Datum datum)
        {
            try
            {
                using (EPSGEntities context = EPSGContextFactory.EpsgContext())
                {
                    epsg_datum epsgDatum = (from d in context.epsg_datums
                                            where d.datum_code == datum.datum_code
                                            select d).FirstOrDefault();
                    if (epsgDatum == null)
                    {
                        epsgDatum = datum.GetEpsgDatum();
                        context.epsg_datums.Add(epsgDatum);
                    }
                    else
                    {
                        datum.UpdateEpsgDatum(epsgDatum);
                    }
                    // Update the datum more with the changes
                    if (editVerticalDatumVM != null && editVerticalDatumVM.Datum == datum)
                    {
                        editVerticalDatumVM.SaveChanges();
                        epsgDatum.datum_name = editVerticalDatumVM.Name;
                        epsgDatum.origin_description = editVerticalDatumVM.Origin;
                    }
                    // Update Date
                    epsgDatum.revision_date = System.DateTime.Now.Date;
                    // Save all Changes to the database
                    context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.GetBaseException().Message);
            }
        }

        // Get the lowest user datum code available
        public static int GetNewDatumCode()
        {
            // Examples: with no user codes the result is 40000. With {40001, 40002} the minimum is
            // not 40000, so 40000 is still free and is returned. With {40000, 40001, 40002} the
            // span 3 equals the count, so the result is 40003. With {40000, 40001, 40003} the walk
            // stops at 40003 and returns 40002. Each of Any, Min, Max, Count and the foreach runs
            // the query again.
            var newDatumCode = MinUserDatumCode;
            // get a list of available Datums
            using (EPSGEntities context = EPSGContextFactory.EpsgContext())
            {
                var userDefinedDatumCodes = from c in context.epsg_datums
                                            where c.datum_code >= MinUserDatumCode && c.datum_code <= EPSGEntities.MaxUserCode
                                            select c.datum_code;

                if (userDefinedDatumCodes.Any())
                {
                    var min = userDefinedDatumCodes.Min();
                    var max = userDefinedDatumCodes.Max();

                    if (min == MinUserDatumCode)
                    {
                        // if the numbers all lign up, we just need to go (Max + 1)
                        if (max - min + 1 == userDefinedDatumCodes.Count())
                        {
                            newDatumCode = max + 1;
                        }
                        // we need to find the first datum available (starting from minimum code)
                        else
                        {
                            // iterate from min until we find of index that should exist, but doesnt
                            foreach (var index in userDefinedDatumCodes)
                            {
                                // The first code that does not equal the next expected value marks
                                // a gap, and the expected value is returned.
                                if (newDatumCode != index)
                                    break;
                                ++newDatumCode;
                            }
                        }
                    }
                }
            }
            return newDatumCode;
        }

        #endregion Private Methods
    }
}
