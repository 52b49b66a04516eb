/*
 * Keeps a bindable list of DTMs in step with a DtmProviderBase service and drives the create,
 * import, export and delete commands for them. The constructor attaches the service through the
 * private DtmProvider setter, which copies the current DTMs, subscribes to DtmAdded and DtmRemoved
 * and selects the first item; closing the screen detaches it again. Each creation path shows a
 * modal dialog, builds a DtmCreationSpec or Dtm, creates the DTM through the service and then
 * calls AddDtm, and the resulting DtmAdded event is what puts the DTM into Dtms and selects it.
 * Selecting an item builds its DtmViewModel through GetViewModel, and change checks, saves and
 * reverts are passed on to that view model.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.IO;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.DTM;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Framework.ViewModels;
using Microsoft.Win32;

using Caliburn.Micro;

using ElleVo.Surface.SqlSurface.CommandModel;

using ElleVo.Surface.SqlSurface.DomainModel;
using ElleVo.Surface.SqlSurface.Models;

using System.IO.Compression;
using ElleVo.Surface.SqlSurface.BusinessLogic;

using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    /// <summary>
    /// Base class for view models that can edit DTMs.  This class requires derived classes to provide a DtmProvider
    /// to provide the DTM collection and to manage operations to add and remove DTMs through the derived class.
    /// </summary>
    /// <typeparam name="T">Type of DTM, such as <see cref="SqlDtm"/> or <see cref="FileDtm"/>.</typeparam>
    internal abstract class DtmsBaseViewModel<T> : SaveableScreen where T: DtmBase
    {
        /// <summary>
        /// Protected so derived classes can reach their own provider type; the constructor assigns
        /// it through DtmProvider, which also wires the event handlers.
        /// </summary>
        protected DtmProviderBase<T> service;

        /// <summary>
        /// Backing field for SelectedItem; writing it directly skips building and activating the
        /// matching view model.
        /// </summary>
        protected T selectedItem;
        protected DtmViewModel selectedItemViewModel;

        private ICommand createDtmFromFileCommand;
        private ICommand createDtmFromEsriAsciiGridCommand;
        private ICommand createDtmFromEsriAsciiGridDirectCommand;
        private AsyncDelegateCommand createFlatDtmCommand;
        private ICommand createFromImportCommand;
        private ICommand exportDtmRegionCommand;

        private RelayCommand deleteDtmCommand;

        /// <summary>
        /// Called from the SelectedItem setter for each non-null item that becomes selected, so
        /// every selection change gets a fresh view model.
        /// </summary>
        protected abstract DtmViewModel GetViewModel(T item);

        /// <summary>
        /// Invoked by DeleteDtmCommand once CanRemove allows it; the derived class decides how the
        /// selected DTM is removed.
        /// </summary>
        public abstract void Remove();

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        /// <summary>
        /// <see cref="DtmsBaseViewModel{T}"/>
        /// </summary>
        protected DtmsBaseViewModel(DtmProviderBase<T> service, DialogButtons dialogButtons)
            : base(dialogButtons)
        {
            DisplayName = "DTMs";
            // Dtms must exist before DtmProvider is assigned on the next line, because that setter
            // clears and fills this collection.
            Dtms = new BindableCollection<T>();
            DtmProvider = service ?? throw new ArgumentNullException();// the throw makes sure the DTM Provider is not null
        }

        /// <summary>
        /// The list of DTM's that this view model provides an editor view for. Handles adding and updating Dtms.
        /// </summary>
        private DtmProviderBase<T> DtmProvider
        {
            get { return service; }
            set
            {
                // Assigning the provider already in use does nothing, so the handlers are never
                // subscribed twice.
                if (service == value)
                    return;
                // The old provider's handlers are detached and the list emptied before switching,
                // so events from that provider no longer change this list.
                if (service != null)
                {
                    service.DtmAdded -= OnDtmAdded;
                    service.DtmRemoved -= OnDtmRemoved;
                    Dtms.Clear();
                }

                service = value;

                // A null provider, as set by OnDeactivate on close, leaves Dtms empty with no
                // subscriptions and does not touch the selection.
                if (service == null)
                    return;

                // Cast<T> throws InvalidCastException if the provider holds an entry that is not a
                // T.
                Dtms.AddRange(service.Dtms.Cast<T>());

                service.DtmAdded += OnDtmAdded;
                service.DtmRemoved += OnDtmRemoved;

                // Selects the first DTM, or null when the provider has none; this in turn builds
                // and activates that DTM's view model.
                SelectedItem = Dtms.FirstOrDefault();
            }
        }
        public BindableCollection<T> Dtms { get; }

        public T SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    // The view model is set before the SelectedItem notification, so anything
                    // reacting to SelectedItem already finds the matching SelectedItemViewModel.
                    SelectedItemViewModel = selectedItem != null ? GetViewModel(selectedItem) : null;
                    NotifyOfPropertyChange("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Gets the view model of the selected Dtm.
        /// </summary>
        public DtmViewModel SelectedItemViewModel
        {
            get { return selectedItemViewModel; }
            set
            {
                if (value == selectedItemViewModel) 
                    return;
                
                // The outgoing view model is deactivated with close set to true before the new one
                // is activated, so only the selected DTM's editor stays active.
                if (selectedItemViewModel != null)
                    selectedItemViewModel.TryDeactivate(true);

                selectedItemViewModel = value;

                if (selectedItemViewModel != null)
                    selectedItemViewModel.TryActivate();

                NotifyOfPropertyChange("SelectedItemViewModel");
            }
        }

        /// <summary>
        /// Handles the DtmAdded event from the data service. Adds the Dtm to the Dtms collection and selects the
        /// newly added item.
        /// </summary>
        /// <param name="sender"><see cref="EventHandler"/></param>
        /// <param name="dtm"><see cref="IDtm"/></param>
        private void OnDtmAdded(object sender, IDtm dtm)
        {
            var addedDtm = dtm as T;
            // Because the list is updated here rather than in the creating command, every AddDtm
            // on the provider, from any path, appears in the list and becomes the selection.
            Dtms.Add(addedDtm);
            SelectedItem = addedDtm;
        }

        /// <summary>
        /// Handles the DtmRemoved event from the data service. Removes the Dtm from the Dtms collection and if it was
        /// the currently selected item, selects something appropriate.
        /// </summary>
        /// <param name="sender"><see cref="EventHandler"/></param>
        /// <param name="dtm"><see cref="IDtm"/></param>
        private void OnDtmRemoved(object sender, IDtm dtm)
        {
            var dtmToRemove = dtm as T;
            if (dtmToRemove == null)
                return;

            // The index stays -1 unless the removed DTM was the selected one; only in that case is
            // a replacement selected.
            int index = -1;
            if (dtmToRemove == selectedItem)
                index = Dtms.IndexOf(dtmToRemove);

            Dtms.Remove(dtmToRemove);

            if (index == -1)
                return;

            // Keeps the same position, falling back to the new last item. Example: removing the
            // selected item at index 2 of three leaves two items, so index becomes 1; removing the
            // only item gives -1 and the selection becomes null.
            if (index >= Dtms.Count)
                index = Dtms.Count - 1;

            SelectedItem = index >= 0 ? Dtms[index] : null;
        }

        /// <summary>
        /// Overrides the OnDeactivate method in Screen base class so that we can clean up the DtmProvider when the
        /// close parameter is true, before calling base. The DtmProvider is set to null to remove our event
        /// handler.
        /// </summary>
        /// <param name="close"></param>
        protected override void OnDeactivate(bool close)
        {
            // Setting DtmProvider to null also clears Dtms, so a closed screen keeps no DTM
            // references.
            if (close)
                DtmProvider = null;

            base.OnDeactivate(close);
        }

        /// <see cref="PersistentScreen"/>
        public override bool HasChanges()
        {
            // Only the selected DTM's edits are tracked; with no selection this returns false and
            // SaveChanges and RevertChanges do nothing.
            return SelectedItemViewModel != null && SelectedItemViewModel.HasChanges();
        }

        /// <see cref="PersistentScreen"/>
        public override void SaveChanges()
        {
            SelectedItemViewModel?.SaveChanges();
        }

        /// <see cref="PersistentScreen"/>
        public override void RevertChanges()
        {
            SelectedItemViewModel?.RevertChanges();
        }

        /// <summary>
        /// Indicates if the DTM can be removed.
        /// </summary>
        /// <returns>True if the currently selected DTM can be deleted.</returns>
        public bool CanRemove()
        {
            return Security.IsSupervisor && selectedItem != null;
        }

        /// <summary>
        /// Indicates if a DTM can be added.
        /// </summary>
        /// <returns>True if a DTM can be added.</returns>
        public bool CanAdd()
        {
            return Security.IsSupervisor;
        }

        /// <summary>
        /// Imports a DTM from a file of Northing, Easting, Height (X, Y, Z) 3D coordinates.
        /// </summary>
        private async Task DoImportAsync(SqlDataImporterViewModel vm)
        {
            try
            {
                // The import dialog is modal; no DTM is created unless it closes with a true
                // result.
                var windowManager = IoC.Get<IWindowManager>();
                if (windowManager.ShowDialog(vm, null, new Dictionary<string, object>
                {
                    {"WindowStyle", WindowStyle.SingleBorderWindow},
                    {"ShowInTaskbar", false},
                    {"ResizeMode", ResizeMode.CanResize}
                }) == true)
                {
                    // The spec is taken from the accepted dialog before the progress window
                    // appears, so any error building it is reported without opening that window.
                    var creationSpec = vm.CreateDtmCreationSpec();
                    // The token source and progress view model are disposed by using declarations
                    // only when the method leaves, after the DTM is added or the error is shown.
                    using var cancellationTokenSource = new CancellationTokenSource();
                    var cancellationToken = cancellationTokenSource.Token;
                    // CancelCommand wraps the token source so the progress window can request
                    // cancellation; the same token goes to Task.Run and to CreateDtmAsync.
                    var cancelCommand = new CancelCommand(cancellationTokenSource);
                    using var progressVM = new ProgressDialogViewModel(cancellationToken, cancelCommand) { DisplayName = "Importing DTM" };
                    // ShowWindow is not modal, so execution continues and starts the creation
                    // while progress is displayed.
                    windowManager.ShowWindow(progressVM, null, new Dictionary<string, object>
                    {
                        {"ShowInTaskbar", false},
                        {"ResizeMode", ResizeMode.NoResize}
                    });
                    // Task.Run moves the creation off the UI thread, and awaiting returns to the
                    // caller's context for AddDtm; a cancellation or failure jumps to the catch,
                    // so nothing is added.
                    T dtm = await Task.Run(() => service.CreateDtmAsync(creationSpec, progressVM.Progress, cancellationToken), cancellationToken);
                    service.AddDtm(dtm);
                }
            }
            catch (Exception ex)
            {
                // GetBaseException walks the InnerException chain, so the message shown is the
                // innermost cause rather than a wrapping exception.
                MessageBox.Show(ex.GetBaseException().Message);
            }
        }

        private async Task DoImportAsync(EsriAsciiGridDirectImporterViewModel vm)
        {
            try
            {
                var windowManager = IoC.Get<IWindowManager>();
                if (windowManager.ShowDialog(vm, null, new Dictionary<string, object>
                {
                    {"WindowStyle", WindowStyle.SingleBorderWindow},
                    {"ShowInTaskbar", false},
                    {"ResizeMode", ResizeMode.CanResize}
                }) == true)
                {
                    // The grid file is opened only after the dialog is accepted, and the importer
                    // is disposed by the using declaration when the method leaves, so it stays
                    // open across the awaited creation that is handed its LoadPackedGridAsync
                    // method.
                    using var importer = new EsriAsciiGridImporter(new StreamReader(vm.FileName));

                    using var cancellationTokenSource = new CancellationTokenSource();
                    var cancellationToken = cancellationTokenSource.Token;
                    var cancelCommand = new CancelCommand(cancellationTokenSource);
                    using var progressVM = new ProgressDialogViewModel(cancellationToken, cancelCommand) { DisplayName = "Importing DTM" };
                    // Grid spacing comes from the importer rather than the dialog, and the grid is
                    // supplied as a loader delegate instead of a list of points.
                    var creationSpec = new DtmCreationSpec(vm.Name, vm.Description, vm.SelectedHorizontalCrs.CrsCode, vm.SelectedVerticalCrs.CrsCode, true, importer.GridSpacing, true)
                        .WithPackedGrid(importer.LoadPackedGridAsync);

                    windowManager.ShowWindow(progressVM, null, new Dictionary<string, object>
                    {
                        {"ShowInTaskbar", false},
                        {"ResizeMode", ResizeMode.NoResize}
                    });
                    T dtm = await Task.Run(() => service.CreateDtmAsync(creationSpec, progressVM.Progress, cancellationToken), cancellationToken);
                    service.AddDtm(dtm);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// The XYZ and ESRI grid paths both use SqlDataImporterViewModel and differ only in the
        /// inner view model passed to it.
        /// </summary>
        public Task ImportAsciiXyz()
        {
            var vm = new SqlDataImporterViewModel(new ConfigurableAsciiParserViewModel())
            {
                DisplayName = "Import XYZ DTM"
            };

            return DoImportAsync(vm);
        }

        public Task ImportEsriAsciiGrid()
        {
            var vm = new SqlDataImporterViewModel(new EsriAsciiGridImporterViewModel())
            {
                DisplayName = "Import ESRI ASCII Grid"
            };

            return DoImportAsync(vm);
        }

        /// <summary>
        /// Resolves to the DoImportAsync overload for EsriAsciiGridDirectImporterViewModel, which
        /// opens the grid file itself instead of taking a spec from SqlDataImporterViewModel.
        /// </summary>
        public Task ImportEsriAsciiGridDirectAsync()
        {
            var vm = new EsriAsciiGridDirectImporterViewModel { DisplayName = "Import ESRI ASCII Grid (Direct)" };
            return DoImportAsync(vm);
        }

        private async Task CreateFlatDtmAsync()
        {
            try
            {
                var vm = new CreateFlatDtmViewModel();

                var windowManager = IoC.Get<IWindowManager>();
                // The spec is built only when the dialog returns true and CanLoad is also true;
                // otherwise the method ends without creating anything.
                if (windowManager.ShowDialog(vm, null, new Dictionary<string, object>
                {
                    {"WindowStyle", WindowStyle.SingleBorderWindow},
                    {"ShowInTaskbar", false},
                    {"ResizeMode", ResizeMode.CanResize}
                }) == true && vm.CanLoad)
                {
                    var creationSpec = new DtmCreationSpec(vm.Name, string.Empty, vm.SelectedHorizontalCrs.CrsCode,
                            vm.SelectedVerticalCrs.CrsCode, true, vm.GridSpacing, true)
                            .WithPoints(vm.Points);
                    using var cancellationTokenSource = new CancellationTokenSource();
                    var cancellationToken = cancellationTokenSource.Token;
                    var cancelCommand = new CancelCommand(cancellationTokenSource);
                    using var progressVM = new ProgressDialogViewModel(cancellationToken, cancelCommand) { DisplayName = "Importing DTM" };
                    windowManager.ShowWindow(progressVM, null, new Dictionary<string, object>
                    {
                        {"ShowInTaskbar", false},
                        {"ResizeMode", ResizeMode.NoResize}
                    });
                    // Unlike the import paths, CreateDtmAsync is awaited without Task.Run, so its
                    // synchronous part runs on the calling thread.
                    T dtm = await service.CreateDtmAsync(creationSpec, progressVM.Progress, cancellationToken);
                    service.AddDtm(dtm);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// These commands are created on first read and cached; CanAdd limits the three import
        /// commands to supervisors.
        /// </summary>
        public ICommand CreateDtmFromFileCommand => createDtmFromFileCommand ??
                                                    (createDtmFromFileCommand = new AsyncDelegateCommand(ImportAsciiXyz, CanAdd));

        public ICommand CreateDtmFromEsriAsciiGridCommand => createDtmFromEsriAsciiGridCommand ??
                                                             (createDtmFromEsriAsciiGridCommand = new AsyncDelegateCommand(ImportEsriAsciiGrid, CanAdd));

        public ICommand CreateDtmFromEsriAsciiGridDirectCommand => createDtmFromEsriAsciiGridDirectCommand ??
                                                                   (createDtmFromEsriAsciiGridDirectCommand = new AsyncDelegateCommand(ImportEsriAsciiGridDirectAsync, CanAdd));

        public ICommand CreateFlatDtmCommand => createFlatDtmCommand ??
                                                (createFlatDtmCommand = new AsyncDelegateCommand(CreateFlatDtmAsync, CanCreateFlatDtm));

        private bool CanCreateFlatDtm()
        {
            return Security.IsSupervisor;
        }

        public ICommand CreateFromImportCommand => createFromImportCommand ??
                                                   (createFromImportCommand = new AsyncDelegateCommand(CreateFromImportAsync, CanCreateFromImport));

        /// <summary>
        /// By default this does nothing and CanCreateFromImport returns false, so
        /// CreateFromImportCommand stays disabled unless a derived class overrides both.
        /// </summary>
        protected virtual Task CreateFromImportAsync()
        {
            return Task.CompletedTask;
        }

        public virtual bool CanCreateFromImport()
        {
            return false;
        }

        public ICommand ExportDtmRegionCommand => exportDtmRegionCommand ??
                                                  (exportDtmRegionCommand = new AsyncDelegateCommand(ExportDtmRegionAsync, CanExportDtmRegion));

        private async Task ExportDtmRegionAsync()
        {
            if (selectedItem == null)
                return;

            try
            {
                var config = new DtmRegionExportConfig();
                var vm = new ExportDtmRegionViewModel(config);

                var windowManager = IoC.Get<IWindowManager>();
                if (windowManager.ShowDialog(vm, null, new Dictionary<string, object>
                {
                    {"WindowStyle", WindowStyle.SingleBorderWindow},
                    {"ShowInTaskbar", false},
                    {"ResizeMode", ResizeMode.CanResize}
                }) == true)
                {
                    // Build the region from the north-west corner and extract it from the source dtm
                    double sw_easting = config.NorthWestCorner.Easting.Value;
                    // The region reaches east from the north-west corner by Width and south by
                    // Height, each first converted into the corner coordinate's own units.
                    // Example: a corner at easting 1000 and northing 5000 with 1000 m by 1000 m
                    // gives eastings 1000 to 2000 and northings 4000 to 5000.
                    double se_easting = sw_easting + (config.Width.ToUnitType(config.NorthWestCorner.Easting.Units).Value); 
                    double nw_northing = config.NorthWestCorner.Northing.Value;
                    double ne_northing = nw_northing - (config.Height.ToUnitType(config.NorthWestCorner.Northing.Units).Value); 

                    // Passes the west, south, east and north edge values in that order; the new
                    // Dtm's extents are then recomputed from the extracted grid as minimum plus
                    // cell count times cell size, so they follow the grid's cells rather than the
                    // typed corner.
                    var packedGridData = PackedGrid.ExtractRegion(selectedItem.GridData, sw_easting, ne_northing, se_easting, nw_northing);

                    // Update the output DTM parameters
                    var dtm = new Dtm
                    {
                        UniqueId = Guid.NewGuid(),
                        Name = config.Name,
                        Description = config.Description,
                        HorzSRID = selectedItem.HorzSRID,
                        VertSRID = selectedItem.VertSRID,
                        GridSpacing = selectedItem.GridSpacing,
                        IsUsed = selectedItem.IsUsed,
                        Display = selectedItem.Display,
                        RevisionDate = DateTime.UtcNow,

                        MaxX = packedGridData.PackedGrid.MinX + packedGridData.PackedGrid.CellCountX * packedGridData.PackedGrid.CellSizeX,
                        MinX = packedGridData.PackedGrid.MinX,
                        MinY = packedGridData.PackedGrid.MinY,
                        MaxY = packedGridData.PackedGrid.MinY + packedGridData.PackedGrid.CellCountY * packedGridData.PackedGrid.CellSizeY,
                        MinZ = packedGridData.MinZ,
                        MaxZ = packedGridData.MaxZ,
                        NumPoints = packedGridData.PointCount,
                    };

                    // The destination depends on the provider type: a file provider gets a package
                    // written at FileDtm.FileDtmPath for the new name, and a SQL provider stores
                    // the grid through its own CreateDtmAsync; any other provider creates nothing.
                    // Both branches then call AddDtm, so the new DTM appears in the list and
                    // becomes selected.
                    if (service is FileDtmService fileService)
                    {
                        FileDtmCreationService.CreateDtmPackage(FileDtm.FileDtmPath(dtm.Name), dtm, packedGridData.PackedGrid);
                        var item = new FileDtm(dtm);
                        fileService.AddDtm(item);
                    }
                    else if (service is SqlDtmService sqlDtmService)
                    {
                        var item = await sqlDtmService.CreateDtmAsync(dtm, packedGridData.PackedGrid);
                        sqlDtmService.AddDtm(item);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetBaseException().Message);
            }
        }

        private bool CanExportDtmRegion()
        {
            return Security.IsSupervisor && selectedItem != null;
        }

        public ICommand DeleteDtmCommand
        {
            get
            {
                if (deleteDtmCommand == null)
                {
                    // Built on first read; its can-execute delegate re-checks CanRemove each time,
                    // and execution defers to the derived Remove.
                    deleteDtmCommand = new RelayCommand((_) => Remove(), (_) => CanRemove());
                }

                return deleteDtmCommand;
            }
        }
    }
}
