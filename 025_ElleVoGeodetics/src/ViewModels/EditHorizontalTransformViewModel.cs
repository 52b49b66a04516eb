/*
 * Backs an editor for user-defined horizontal transformations stored in the EPSG database. The
 * constructor loads the matching user operations into UserTransformations and makes the first one
 * current. Setting CoordOperation creates a nested EditCoordinateFrameRotationViewModel for the
 * parameters and selects the source and target CRS from AvailableCrsList, adding them when they
 * are missing. AddTransformation gives a new in-memory operation the lowest free code in the
 * transformation range. RemoveTransformation deletes an operation and its parameter rows after the
 * user confirms. Save writes the CRS choices, name and parameters back, inserting or updating the
 * operation row and replacing its parameter rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;
using ElleVo.Framework;
using ElleVo.Geodetics.LocalizedResources;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Transforms;

using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.Geodetics.ViewModels
{
    internal class EditHorizontalTransformViewModel : SaveableViewModelBase
    {
        /// <summary>
        /// Supplies the initial CRS list and, in CanRemoveTransformation, the transformations that
        /// may already use the current operation.
        /// </summary>
        private readonly GeodesyModel geodesyModel;
        private IHorizontalCrs selectedSourceCrs;
        private IHorizontalCrs selectedTargetCrs;
        private CoordinateOperation coordOperation;
        private EditCoordinateFrameRotationViewModel coordinateFrameRotationVM;
        /// <summary>
        /// Private backing list; CoordOperation appends CRSs to it directly because the public
        /// property only exposes IEnumerable.
        /// </summary>
        private List<IHorizontalCrs> availableCrsList;

        /// <summary>
        /// Both commands are created lazily on first access and then reused.
        /// </summary>
        private RelayCommand saveCommand;
        private RelayCommand revertCommand;

        public EditHorizontalTransformViewModel(GeodesyModel geodesyModel)
        {
            this.geodesyModel = geodesyModel;
            // The setter copies each system into a new Geographic2DCrs wrapper, so the selections
            // below refer to these copies.
            AvailableCrsList = geodesyModel.Geographic2DSystems;
            // The default source is the first CRS and the default target is the last. A
            // one-element list makes them the same, and an empty list leaves both null. The fields
            // are set directly, so no change notification is raised here.
            this.selectedSourceCrs = AvailableCrsList.FirstOrDefault();
            this.selectedTargetCrs = AvailableCrsList.LastOrDefault();

            UserTransformations = new ObservableCollection<CoordinateOperation>();

            using (var db = EPSGContextFactory.EpsgContext())
            {
                // Get a list of possible coordinate operations
                foreach (var coord_op in db.epsg_coordoperations.Where(c =>
                    c.coord_op_code >= 50000
                    && c.coord_op_type == "transformation"
                    && c.coord_op_method_code == 9607))
                {
                    // An operation that throws while being built is silently skipped, so the list
                    // holds only operations that could be created.
                    try
                    {
                        var transform = CoordinateOperation.Create(db, coord_op);
                        UserTransformations.Add(transform);
                        // The first operation built successfully is assigned through the property
                        // setter, which also creates its editor and selects its CRSs.
                        if (CoordOperation == null)
                        {
                            CoordOperation = transform;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public ObservableCollection<CoordinateOperation> UserTransformations { get; private set; }

        public IEnumerable<IHorizontalCrs> AvailableCrsList
        {
            get
            {
                return availableCrsList;
            }
            // The setter clears and refills the same list instance instead of replacing it. A null
            // value leaves the list empty.
            private set
            {
                if (availableCrsList == null)
                {
                    availableCrsList = new List<IHorizontalCrs>();
                }
                availableCrsList.Clear();
                if (value != null)
                {
                    foreach (var crs in value)
                    {
                        // Every element must be a Geographic2DCrs; otherwise the cast yields null
                        // and reading CoordinateReferenceSystem throws.
                        availableCrsList.Add(new Geographic2DCrs((crs as Geographic2DCrs).CoordinateReferenceSystem));
                    }
                }
            }
        }
        public IHorizontalCrs SelectedSourceCrs
        {
            get { return selectedSourceCrs; }
            set
            {
                // The change is raised on every assignment, even when the value is unchanged.
                selectedSourceCrs = value;
                RaisePropertyChanged("SelectedSourceCrs");
            }
        }

        public IHorizontalCrs SelectedTargetCrs
        {
            get { return selectedTargetCrs; }
            set
            {
                selectedTargetCrs = value;
                RaisePropertyChanged("SelectedTargetCrs");
            }
        }

        public CoordinateOperation CoordOperation
        {
            get { return coordOperation; }
            set
            {
                coordOperation = value;
                if (coordOperation != null)
                {
                    // Only frame-rotation methods get an editor. Any other method clears it, which
                    // collapses the details panel and makes CanSave false.
                    if (coordOperation.CoordOpMethod is CoordinateFrameRotation)
                    {
                        this.CoordinateFrameRotationVM = new EditCoordinateFrameRotationViewModel(coordOperation);
                    }
                    else
                    {
                        this.CoordinateFrameRotationVM = null;
                    }

                    // The CRS is matched by CrsCode; a null source_crs_code matches no entry.
                    SelectedSourceCrs = AvailableCrsList.Where(c => c.CrsCode == coordOperation.source_crs_code).FirstOrDefault();
                    // Ensure Source CRS is set - if not create it and add it to AvailableCrsList
                    if (SelectedSourceCrs == null)
                    {
                        // When no entry matches, a CRS is built from the code and appended to the
                        // backing list, so Revert and later lookups find it. The call to .Value
                        // throws when the code is null.
                        SelectedSourceCrs = new Geographic2DCrs(CoordinateReferenceSystem.Create(coordOperation.source_crs_code.Value));
                        if (SelectedSourceCrs != null)
                        {
                            availableCrsList.Add(SelectedSourceCrs);
                        }
                        else
                        {
                            Trace.WriteLine($"User Transformation {coordOperation.coord_op_name} Source CRS {coordOperation.epsg_coordinatereferencesystem_source.coord_ref_sys_name} ({coordOperation.source_crs_code}) is not present in the EPSG database");
                        }
                    }

                    SelectedTargetCrs = AvailableCrsList.Where(c => c.CrsCode == coordOperation.target_crs_code).FirstOrDefault();
                    // Ensure Target CRS is set - if not create it and add it to AvailableCrsList
                    if (SelectedTargetCrs == null)
                    {
                        // Same as for the source: a missing target CRS is built from its code and
                        // appended, so later lookups find it.
                        SelectedTargetCrs = new Geographic2DCrs(CoordinateReferenceSystem.Create(coordOperation.target_crs_code.Value));
                        if (SelectedTargetCrs != null)
                        {
                            availableCrsList.Add(SelectedTargetCrs);
                        }
                        else
                        {
                            Trace.WriteLine($"User Transformation {coordOperation.coord_op_name} Target CRS {coordOperation.epsg_coordinatereferencesystem_target.coord_ref_sys_name} ({coordOperation.target_crs_code}) is not present in the EPSG database");
                        }
                    }
                }
                else
                {
                    // get rid of any existing coord op method VM
                    CoordinateFrameRotationVM = null;
                }
                // An empty property name signals that every property changed, so all bindings
                // re-read, including CanSave, CanRemoveTransformation and the CRS selections.
                RaisePropertyChanged(string.Empty);
            }
        }

        public EditCoordinateFrameRotationViewModel CoordinateFrameRotationVM
        {
            get { return coordinateFrameRotationVM; }
            set
            {
                // ShowDetails is derived from this value, so it is raised as well.
                coordinateFrameRotationVM = value;
                RaisePropertyChanged("CoordinateFrameRotationVM");
                RaisePropertyChanged("ShowDetails");
            }
        }

        public Visibility ShowDetails
        {
            get { return coordinateFrameRotationVM != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        public ICommand AddTransformationCommand
        {
            // A new command that can always execute is returned on every read.
            get { return new RelayCommand(param => AddTransformation(), param => true); }
        }

        /// <summary>
        /// Searches for the lowest unused code, starting at MinTransformationCode. If the used
        /// codes are contiguous from the minimum, for example Min, Min+1 and Min+2 (count 3 = max -
        /// min + 1), the result is Min+3. If they come back as Min, Min+1, Min+3, the loop stops at
        /// Min+2. If Min itself is unused, Min is kept.
        /// </summary>
        private void AddTransformation()
        {
            var minEpsgUserCode = EPSGEntities.MinTransformationCode;

            using (var db = EPSGContextFactory.EpsgContext())
            {
                // This is a deferred query, so Any, Min, Max, Count and Contains each query the
                // open context again.
                var coord_op_codes = db.epsg_coordoperations.Where(c => c.coord_op_code >= EPSGEntities.MinTransformationCode 
                    && c.coord_op_code <= EPSGEntities.MaxTransformationCode)
                    .Select(c => c.coord_op_code);
                if (coord_op_codes.Any())
                {
                    var minCoordOpCode = coord_op_codes.Min();
                    var maxCoordOpCode = coord_op_codes.Max();
                    if (minCoordOpCode == EPSGEntities.MinTransformationCode)
                    {
                        if (maxCoordOpCode - minCoordOpCode + 1 == coord_op_codes.Count())
                        {
                            minEpsgUserCode = maxCoordOpCode + 1;
                        }
                        else
                        {
                            // look for breaks - there might be integers missing (e.g. it might go 163, 164, 166)
                            foreach (var c in coord_op_codes)
                            {
                                if (minEpsgUserCode != c)
                                {
                                    // use the first coord op code value not in the list
                                    break;
                                }
                                ++minEpsgUserCode;
                            }
                        }
                    }
                }
                // Codes of operations that were added but not yet saved are skipped as well.
                while (coord_op_codes.Contains(minEpsgUserCode) || UserTransformations.Any(t => t.coord_op_code == minEpsgUserCode))
                {
                    ++minEpsgUserCode;
                }
            }

            // The new operation takes the current source and target selections. AddTransformation
            // writes nothing to the database; Save inserts the row later.
            var newOp = new CoordinateOperation(minEpsgUserCode, new CoordinateFrameRotationGeog2D(minEpsgUserCode), SelectedSourceCrs, SelectedTargetCrs, "transformation");
            UserTransformations.Add(newOp);
            CoordOperation = newOp;
        }

        public ICommand RemoveTransformationCommand
        {
            // The command can only execute when the current operation is not used by an EPSG
            // transformation in the model.
            get { return new RelayCommand(param => RemoveTransformation(), param => CanRemoveTransformation); }
        }

        private void RemoveTransformation()
        {
            try
            {
                // Nothing happens unless the user answers Yes.
                if (MessageBox.Show(string.Format(Strings.RemoveTransformPromptMessage, $"{coordOperation.coord_op_name}, {coordOperation.coord_op_code}"),
                    Strings.RemoveTransformPromptCaption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    using (var db = EPSGContextFactory.EpsgContext())
                    {
                        var coOp = db.epsg_coordoperations.FirstOrDefault(c => c.coord_op_code == coordOperation.coord_op_code);
                        // An operation that was added but never saved has no database row; it is
                        // only removed from the in-memory list.
                        if (coOp != null)
                        {
                            var coOpParams = db.epsg_coordoperationparamvalues.Where(p => p.coord_op_code == coOp.coord_op_code);

                            // Parameter values are removed together with the operation row and
                            // committed in a single SaveChanges.
                            db.epsg_coordoperationparamvalues.RemoveRange(coOpParams);
                            db.epsg_coordoperations.Remove(coOp);
                            db.SaveChanges();

                            Trace.WriteLine($"Remove Transformation {coOp.coord_op_name} ({coOp.coord_op_code})");
                        }
                    }
                    // The current operation is removed from the list, and the first remaining one
                    // becomes current, or null when the list is empty.
                    UserTransformations.Remove(coordOperation);
                    CoordOperation = UserTransformations.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged. If the database step throws, the list and the
                // current operation stay unchanged.
                Trace.WriteLine($"Remove Transformation exception. {ex.Message}");
            }
        }

        public bool CanRemoveTransformation
        {
            // Removal is blocked when there is no current operation or when any EpsgTransformation
            // in the model has a forward operation with the same code.
            get { return coordOperation != null && !geodesyModel.Transformations.Where(t => t is EpsgTransformation).Any(t => (t as EpsgTransformation).ForwardOperation.coord_op_code == coordOperation.coord_op_code); }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (this.saveCommand == null)
                {
                    this.saveCommand = new RelayCommand(param => this.Save(), param => this.CanSave);
                }
                return this.saveCommand;
            }
        }

        public override bool CanSave
        {
            get
            {
                // Saving requires an editor, a current operation and both CRS selections. A change
                // of source or target code, or any edit pending in the editor, then makes it true.
                return (CoordinateFrameRotationVM != null && CoordOperation != null && selectedSourceCrs != null && selectedTargetCrs != null)
                    && ((selectedSourceCrs != null && CoordOperation.source_crs_code != selectedSourceCrs.CrsCode)
                        || (selectedTargetCrs != null && CoordOperation.target_crs_code != selectedTargetCrs.CrsCode)
                        || CoordinateFrameRotationVM.CanSave);
            }
        }

        public override void Save()
        {
            // The original CRS codes are kept so the catch block can restore them.
            var oldSourceCrsCode = CoordOperation?.source_crs_code;
            var oldTargetCrsCode = CoordOperation?.target_crs_code;
            try
            {
                // The selections are written to the in-memory operation before any database work,
                // so they are in place when its row is built or updated.
                CoordOperation.source_crs_code = selectedSourceCrs.CrsCode;
                CoordOperation.target_crs_code = selectedTargetCrs.CrsCode;
                using (var db = EPSGContextFactory.EpsgContext())
                {
                    // Without an editor nothing is persisted, but the CRS codes assigned above
                    // stay on the in-memory operation.
                    if (coordinateFrameRotationVM != null)
                    {
                        // The editor must save first so that the name and parameters it holds
                        // reach the method before the row and parameter values are read.
                        coordinateFrameRotationVM.Save();
                        
                        var existingCoordOperation = db.epsg_coordoperations
                            .Where(co => co.coord_op_code == CoordOperation.coord_op_code)
                            .FirstOrDefault();
                        if (existingCoordOperation == null)
                        {
                            // cannot update or delete base EPSG coordinate operations
                            // and the coordinate frame rotation VM that was created could be becasue the source or target CRS have changed
                            existingCoordOperation = CoordOperation.GetEpsgCoordOperation();
                            // The new row takes its name from the editor.
                            existingCoordOperation.coord_op_name = coordinateFrameRotationVM.Name;
                            db.epsg_coordoperations.Add(existingCoordOperation);
                        }
                        else
                        {
                            CoordOperation.UpdateEpsgCoordOperation(existingCoordOperation);
                        }
                        // Ensure params are stored
                        var existingParams = db.epsg_coordoperationparamvalues.Where(p => p.coord_op_code == existingCoordOperation.coord_op_code);
                        db.epsg_coordoperationparamvalues.RemoveRange(existingParams);

                        var parameters = CoordOperation.CoordOpMethod.GetEpsgParamValues(existingCoordOperation.coord_op_code);
                        db.epsg_coordoperationparamvalues.AddRange(parameters);

                        // The operation row and its parameter rows are committed together.
                        db.SaveChanges();

                        // Update the locally stored "User since restart" coord Op
                        var updatedCoordOp = CoordOperation;
                        var existingLocalCoordOp = UserTransformations
                            .Where(t => t.coord_op_code == CoordOperation.coord_op_code)
                            .FirstOrDefault();
                        if (existingLocalCoordOp != null)
                        {
                            // The same object is removed and inserted again at its index, which
                            // raises collection notifications so list views refresh. Reassigning
                            // CoordOperation then rebuilds the editor from the saved values.
                            var index = UserTransformations.IndexOf(existingLocalCoordOp);
                            UserTransformations.RemoveAt(index);
                            UserTransformations.Insert(index, updatedCoordOp);

                            CoordOperation = updatedCoordOp;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the CRS codes are restored; the failure is logged and shown to the user.
                if (CoordOperation != null)
                {
                    CoordOperation.source_crs_code = oldSourceCrsCode;
                    CoordOperation.target_crs_code = oldTargetCrsCode;
                }
                Trace.WriteLine($"Save user transformation exception. {ex.Message}");
                MessageBox.Show($"Save user transformation failed. {ex.Message}");
            }
        }

        public ICommand RevertCommand
        {
            get
            {
                if (this.revertCommand == null)
                {
                    // This command shares CanSave as its can-execute test, so it is only enabled
                    // while there are unsaved changes.
                    this.revertCommand = new RelayCommand(param => this.Revert(), param => this.CanSave);
                }
                return this.revertCommand;
            }
        }

        public override void Revert()
        {
            // A new editor discards the pending parameter edits, and the CRSs are reselected from
            // the stored codes. A current operation must exist, because the editor's constructor
            // reads its method.
            CoordinateFrameRotationVM = new EditCoordinateFrameRotationViewModel(coordOperation);
            SelectedSourceCrs = AvailableCrsList.Where(c => c.CrsCode == coordOperation.source_crs_code).FirstOrDefault();
            SelectedTargetCrs = AvailableCrsList.Where(c => c.CrsCode == coordOperation.target_crs_code).FirstOrDefault();
        }
    }
}
