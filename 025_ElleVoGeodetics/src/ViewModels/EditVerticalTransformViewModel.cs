/*
 * Edits user-defined vertical offset transformations stored in the EPSG database. The constructor
 * loads matching operations into UserTransformations and selects the first one. Assigning
 * CoordOperation builds a VerticalOffsetViewModel for editing that operation's name and offset,
 * and selects its source and target CRS from a private copy of the model's vertical CRS list,
 * adding any that are missing. AddTransformation reserves the next free code and adds an unsaved
 * operation; Save writes the codes, name and offset parameter to the database; Revert discards
 * edits; RemoveTransformation deletes after confirmation. VerticalOffsetViewModel holds name and
 * offset edits until Save copies them into the operation.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;
using ElleVo.Framework;
using ElleVo.Geodetics.LocalizedResources;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Transforms;
using Microsoft.SqlServer.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.Geodetics.ViewModels
{
    class EditVerticalTransformViewModel : SaveableViewModelBase
    {
        /// <summary>
        /// Supplies the vertical CRS list and the transformations that are in use, which
        /// CanRemoveTransformation checks against.
        /// </summary>
        private readonly GeodesyModel geodesyModel;
        private IVerticalCrs selectedSourceCrs;
        private IVerticalCrs selectedTargetCrs;
        private CoordinateOperation coordOperation;
        private VerticalOffsetViewModel verticalOffsetVM;
        /// <summary>
        /// This is a private copy of the model's CRS list, so CRSs that the CoordOperation setter
        /// appends stay local to this view model.
        /// </summary>
        private List<IVerticalCrs> availableCrsList;
        private RelayCommand saveCommand;
        private RelayCommand revertCommand;

        /// <summary>
        /// Defaults source and target to the first and last available CRS. Loading an operation
        /// below replaces both selections.
        /// </summary>
        public EditVerticalTransformViewModel(GeodesyModel geodesyModel)
        {
            this.geodesyModel = geodesyModel;

            this.AvailableCrsList = geodesyModel.VerticalCrsSystems;
            this.selectedSourceCrs = AvailableCrsList.FirstOrDefault();
            this.selectedTargetCrs = AvailableCrsList.LastOrDefault();

            UserTransformations = new ObservableCollection<CoordinateOperation>();

            using (var epsgContext = EPSGContextFactory.EpsgContext())
            {
                // Picks operations with code 50000 or above, of type "transformation" and with
                // method code 9616. AddTransformation also starts its search at 50000.
                var vertUserTransforms = epsgContext.epsg_coordoperations
                           .Where(c => c.coord_op_code >= 50000 && c.coord_op_type == "transformation" && c.coord_op_method_code == 9616);

                foreach (var op in vertUserTransforms)
                {
                    // An operation that fails to load is skipped without notice, so one bad record
                    // does not stop the rest from appearing.
                    try
                    {
                        var coordOp = CoordinateOperation.Create(epsgContext, op);
                        UserTransformations.Add(coordOp);

                        // The first operation that loads becomes the current one. Assigning it
                        // through the property builds the offset editor and selects its CRSs.
                        if (CoordOperation == null)
                        {
                            CoordOperation = coordOp;
                        }
                    }
                    catch (Exception)
                    { 
                    }
                }
            }
        }

        #region Public Properties
        public ObservableCollection<CoordinateOperation> UserTransformations { get; private set; }

        public IEnumerable<IVerticalCrs> AvailableCrsList
        {
            get { return availableCrsList; }
            private set
            {
                // The list is created once and refilled in place. A null value leaves it empty.
                if (availableCrsList == null)
                    availableCrsList = new List<IVerticalCrs>();
                availableCrsList.Clear();
                if(value != null)
                    foreach (var c in value) availableCrsList.Add(c);
            }
        }

        public IVerticalCrs SelectedSourceCrs
        {
            get { return selectedSourceCrs; }
            set
            {
                selectedSourceCrs = value;

                RaisePropertyChanged("SelectedSourceCrs");
            }
        }

        public IVerticalCrs SelectedTargetCrs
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
                // Null clears the offset editor. Otherwise the editor is built only for a
                // VerticalOffset method, and the source and target CRS are looked up by code in
                // the available list.
                coordOperation = value;
                if (coordOperation is null)
                    VerticalOffsetVM = null;
                else
                {
                    if (coordOperation.CoordOpMethod is VerticalOffset)
                    {
                        VerticalOffsetVM = new VerticalOffsetViewModel(coordOperation);
                    }
                    else
                    {
                        VerticalOffsetVM = null;
                    }

                    // if exists, set the SELECTED VERT CRS from the available list
                    SelectedSourceCrs = AvailableCrsList.Where(c => c.CrsCode == coordOperation.source_crs_code).FirstOrDefault();
                    // A source CRS that is not in the list is created from its EPSG code and
                    // appended, so it can be shown and picked afterward.
                    if (SelectedSourceCrs is null)
                    {
                        SelectedSourceCrs = new VerticalCrs(CoordinateReferenceSystem.Create((int)coordOperation.source_crs_code));
                        if (SelectedSourceCrs != null)
                        {
                            availableCrsList.Add(SelectedSourceCrs);
                        }
                        else
                        {
                            Trace.WriteLine($"User Transformation {coordOperation.coord_op_name} Source CRS {coordOperation.epsg_coordinatereferencesystem_source.coord_ref_sys_name} ({coordOperation.source_crs_code}) is not present in the EPSG database");
                        }
                    }

                    // if exists, set the SELECTED VERT CRS from the available list
                    SelectedTargetCrs = AvailableCrsList.Where(c => c.CrsCode == coordOperation.target_crs_code).FirstOrDefault();
                    // The target CRS gets the same treatment as the source: when it is not in the
                    // list, it is created from its code and appended.
                    if (SelectedTargetCrs is null)
                    {
                        SelectedTargetCrs = new VerticalCrs(CoordinateReferenceSystem.Create((int)coordOperation.target_crs_code));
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
                // The empty name follows the INotifyPropertyChanged convention for "all properties
                // may have changed", so every binding rereads after a new operation is chosen.
                RaisePropertyChanged(string.Empty);
            }
        }

        public VerticalOffsetViewModel VerticalOffsetVM
        {
            get => verticalOffsetVM;
            set
            {
                verticalOffsetVM = value;
                RaisePropertyChanged("VerticalOffsetVM");
                // ShowDetails is derived from verticalOffsetVM and has no setter of its own, so
                // its change is announced here.
                RaisePropertyChanged("ShowDetails");
            }
        }

        /// <summary>
        /// The details panel is visible only while an offset editor exists, which means the current
        /// operation uses a VerticalOffset method.
        /// </summary>
        public Visibility ShowDetails
        {
            get
            {
                if (verticalOffsetVM != null)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        #endregion

        #region Commands
        public ICommand AddTransformationCommand
        {
            get
            {
                return new RelayCommand(param => AddTransformation(), param => true);
            }
        }

        /// <summary>
        /// Finds the lowest free code at or above 50000 and adds an in-memory operation that uses
        /// it. Example: with saved codes 50000, 50001 and 50003 read in that order, the count is 3
        /// but the span is 4, so the walk stops at 50002.
        /// </summary>
        private void AddTransformation()
        {
            const int minUserCoordOpCode = 50000;

            //  1. Select Min, Max coord_op_code between 50000 and 59999
            int nextCoordOpCode = minUserCoordOpCode;
            using (var epsgContext = EPSGContextFactory.EpsgContext())
            {
                //  1. Select Min, Max coord_op_code between 50000 and 59999
                IQueryable<int> codes = from c in epsgContext.epsg_coordoperations
                                        where c.coord_op_code >= EPSGEntities.MinTransformationCode && c.coord_op_code <= EPSGEntities.MaxTransformationCode
                                        select c.coord_op_code;

                // If there are no codes, or the lowest code is not 50000, the search starts at
                // 50000 and the loop below steps past any code already used.
                if (codes.Any())
                {
                    int minCode = codes.Min();
                    int maxCode = codes.Max();

                    //  2. If min = 50000, then determine if there are any gaps in the range between min and max
                    if (minCode == minUserCoordOpCode)
                    {
                        //      a. If there is no gap (Max - Min + 1 == Count, then first free is Max+1)
                        if (maxCode - minCode + 1 == codes.Count())
                        {
                            nextCoordOpCode = maxCode + 1;
                        }
                        else
                        {
                            //      b. If gap is found, then first free is (gap position)
                            foreach(var c in codes)
                            {
                                // The first code that does not match the running counter marks the
                                // gap, and the counter is the free code.
                                if (nextCoordOpCode != c)
                                    break;
                                nextCoordOpCode++;
                            }
                        }
                    }
                }
                // Codes of operations that were added but not yet saved are skipped as well.
                while (codes.Contains(nextCoordOpCode) || UserTransformations.Any(t => t.coord_op_code == nextCoordOpCode))
                {
                    nextCoordOpCode++;
                }
            }
            
            // The new operation is built from the current source and target selection. It exists
            // only in memory until Save inserts it.
            var coordOp = new CoordinateOperation(nextCoordOpCode, new VerticalOffset(nextCoordOpCode), SelectedSourceCrs, SelectedTargetCrs);
            UserTransformations.Add(coordOp);
            CoordOperation = coordOp;
        }

        /// <summary>
        /// A new command is built on every read. It is enabled only when CanRemoveTransformation
        /// allows it.
        /// </summary>
        public ICommand RemoveTransformationCommand
        {
            get
            {
                return new RelayCommand(param => RemoveTransformation(), param => CanRemoveTransformation);
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the parameter values before the operation row and
        /// commits both in one SaveChanges. An operation that was never saved has no row, so only
        /// its list entry goes. Any exception is only traced; if it occurs before the list removal,
        /// the list is unchanged.
        /// </summary>
        private void RemoveTransformation()
        {
            try
            {
                if (MessageBox.Show(string.Format(Strings.RemoveTransformPromptMessage, $"{coordOperation.coord_op_name}, {coordOperation.coord_op_code}"),
                                    Strings.RemoveTransformPromptCaption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    using (var epsgContext = EPSGContextFactory.EpsgContext())
                    {
                        var op = epsgContext.epsg_coordoperations.FirstOrDefault(c => c.coord_op_code == coordOperation.coord_op_code);
                        if (op != null)
                        {
                        var paramValues = from p in epsgContext.epsg_coordoperationparamvalues
                                          where p.coord_op_code == op.coord_op_code
                                          select p;
                        epsgContext.epsg_coordoperationparamvalues.RemoveRange(paramValues);
                        epsgContext.epsg_coordoperations.Remove(op);
                        epsgContext.SaveChanges();
                        Trace.WriteLine($"Remove Transformation {op.coord_op_name} ({op.coord_op_code})");
                        }
                    }
                    // The first remaining operation, or null when none remain, then becomes
                    // current, which rebuilds or clears the editor.
                    UserTransformations.Remove(coordOperation);

                    // Point CoordOperation at the now current selected item, if any remain
                    CoordOperation = UserTransformations.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Remove Transformation exception. {e.Message}");
            }
        }

        public bool CanRemoveTransformation
        {
            get
            {
                // Removal is blocked when the selected code is the forward operation of any
                // EpsgTransformation in the model, so an operation that is in use cannot be
                // deleted.
                if (coordOperation != null)
                    return !geodesyModel.VerticalTransformations.Where(t => t is EpsgTransformation).Any(t => (t as EpsgTransformation).ForwardOperation.coord_op_code == coordOperation.coord_op_code);

                return false;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand is null)
                {
                    saveCommand = new RelayCommand(param => Save(), param => CanSave);
                }

                return saveCommand;
            }
        }

        /// <summary>
        /// Saving requires an offset editor, an operation and both selections. It is then allowed
        /// if the chosen source or target code differs from the operation's, or if the editor has
        /// name or offset edits. Example: with the same codes and name, editing the offset from 1.5
        /// m to 2 m gives true.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                if (verticalOffsetVM != null && coordOperation != null && selectedSourceCrs != null && selectedTargetCrs != null)
                {
                    if (
                        (selectedSourceCrs != null && CoordOperation.source_crs_code != selectedSourceCrs.CrsCode) ||
                        (selectedTargetCrs != null && CoordOperation.target_crs_code != selectedTargetCrs.CrsCode) ||
                        (verticalOffsetVM != null && verticalOffsetVM.CanSave)
                        )
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override void Save()
        {
            // Snapshots the fields this method changes, so a failure can put the in-memory
            // operation back as it was.
            var saved = CoordOperation == null ? null : new
            {
                Source = CoordOperation.source_crs_code,
                Target = CoordOperation.target_crs_code,
                Name = CoordOperation.coord_op_name,
                Offset = (CoordOperation.CoordOpMethod as VerticalOffset)?.Offset
            };
            try
            {
                // The selected codes go into the operation before the database row is built or
                // updated from it.
                CoordOperation.source_crs_code = selectedSourceCrs.CrsCode;
                CoordOperation.target_crs_code = selectedTargetCrs.CrsCode;

                using (var epsgContext = EPSGContextFactory.EpsgContext())
                {

                    if (verticalOffsetVM != null)
                    {
                        // This copies the buffered name and offset into the operation and its
                        // VerticalOffset method before they are written.
                        verticalOffsetVM.Save();

                        var existingCoordOperation = epsgContext.epsg_coordoperations.Where(co => co.coord_op_code == CoordOperation.coord_op_code).FirstOrDefault();

                        // No row with this code means the operation came from AddTransformation
                        // and was never saved, so a new row is added. Its name comes from the
                        // editor.
                        if (existingCoordOperation is null)
                        {
                            // New user transformation
                            existingCoordOperation = CoordOperation.GetEpsgCoordOperation();
                            existingCoordOperation.coord_op_name = verticalOffsetVM.Name;
                            epsgContext.epsg_coordoperations.Add(existingCoordOperation);
                        }
                        else
                        {
                            // Update the user transformation
                            CoordOperation.UpdateEpsgCoordOperation(existingCoordOperation);
                        }

                        // Set the Parameters and Values
                        var existingParamValues = from p in epsgContext.epsg_coordoperationparamvalues
                                                  where p.coord_op_code == existingCoordOperation.coord_op_code
                                                  select p;
                        // Parameter values are replaced as a whole set. The old rows for this code
                        // are removed and the method's current values added, so no stale row
                        // remains. Everything commits in the single SaveChanges below.
                        epsgContext.epsg_coordoperationparamvalues.RemoveRange(existingParamValues);
                        var paramValues = CoordOperation.CoordOpMethod.GetEpsgParamValues(existingCoordOperation.coord_op_code);
                        epsgContext.epsg_coordoperationparamvalues.AddRange(paramValues);
                        epsgContext.SaveChanges();

                        var newCoordOperation = CoordOperation;
                        // Removing and reinserting the entry at the same index makes the
                        // collection raise change notifications, so bound lists refresh.
                        // Reassigning CoordOperation then rebuilds the editor from the saved
                        // values.
                        var existingUserTransform = UserTransformations.Where(t => t.coord_op_code == CoordOperation.coord_op_code).FirstOrDefault();
                        if (existingUserTransform != null)
                        {
                            int idx = UserTransformations.IndexOf(existingUserTransform);
                            UserTransformations.RemoveAt(idx);
                            UserTransformations.Insert(idx, newCoordOperation);
                            CoordOperation = newCoordOperation;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Save user transformation exception. {e.Message}");
                // This restores codes, name and offset from the snapshot. The offset is restored
                // only when the snapshot had one and the method is still a VerticalOffset.
                if (saved != null && CoordOperation != null)
                {
                    CoordOperation.source_crs_code = saved.Source;
                    CoordOperation.target_crs_code = saved.Target;
                    CoordOperation.coord_op_name = saved.Name;
                    if (saved.Offset.HasValue && CoordOperation.CoordOpMethod is VerticalOffset offsetMethod)
                        offsetMethod.Offset = saved.Offset.Value;
                }
                MessageBox.Show($"Save user transformation failed. {e.Message}");
            }
        }

        public ICommand RevertCommand
        {
            get
            {
                if (revertCommand is null)
                {
                    // The command uses the same condition as Save, so it is enabled only while
                    // there are edits to discard.
                    revertCommand = new RelayCommand(param => Revert(), param => CanSave);
                }

                return revertCommand;
            }
        }

        /// <summary>
        /// Discards edits by building a fresh offset editor from the operation and reselecting
        /// source and target by the operation's stored codes. A code that is not in the available
        /// list selects null.
        /// </summary>
        public override void Revert()
        {
            VerticalOffsetVM = new VerticalOffsetViewModel(coordOperation);

            SelectedSourceCrs = AvailableCrsList.Where(c => c.CrsCode == coordOperation.source_crs_code).FirstOrDefault();
            SelectedTargetCrs = AvailableCrsList.Where(c => c.CrsCode == coordOperation.target_crs_code).FirstOrDefault();
        }
        #endregion
    }

    /// <summary>
    /// Holds editable copies of an operation's name and vertical offset. Changes reach the
    /// operation only through Save.
    /// </summary>
    public class VerticalOffsetViewModel : SaveableViewModelBase
    {
        private readonly CoordinateOperation coordinateOperation;
        /// <summary>
        /// This is the operation's method as a VerticalOffset. Save and Revert read and write its
        /// Offset directly.
        /// </summary>
        private readonly VerticalOffset cfr;
        public VerticalOffsetViewModel(CoordinateOperation coordinateOperation)
        {
            this.coordinateOperation = coordinateOperation;
            this.cfr = coordinateOperation.CoordOpMethod as VerticalOffset;

            Revert();
        }

        #region Public Properities
        public string Name { get; set; }
        public Length Offset { get; set; }
        #endregion

        /// <summary>
        /// The name is compared first; offsets are compared in metres. Example: the same name with
        /// 2.0 m against a stored 2.0 m gives false.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                if (Name != coordinateOperation.coord_op_name)
                    return true;

                return (Offset.Metres != cfr.Offset.Metres);
            }
        }

        /// <summary>
        /// Writes the buffered name to the operation and stores the offset in the method as a
        /// Length rebuilt from its metre value.
        /// </summary>
        public override void Save()
        {
            // Set the Method
            coordinateOperation.coord_op_name = Name;

            // Set the Parameters and Values
            cfr.Offset = Length.FromMetres(Offset.Metres);
        }

        /// <summary>
        /// Reloads the buffered values from the operation. The offset is a new Length built from
        /// the stored one, for the editor to change.
        /// </summary>
        public override void Revert()
        {
            Name = coordinateOperation.coord_op_name;
            Offset = new Length(cfr.Offset);
        }
    }
}
