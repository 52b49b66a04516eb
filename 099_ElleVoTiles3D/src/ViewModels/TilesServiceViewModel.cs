/*
 * Lists every tile set of a `Tiles3DService` for editing in one dialog. The dialog's change state
 * is made up from its item view models. Saving writes back only the changed items, passes their
 * Ids to the service and then persists the configuration. Import, create-from-DTM and remove
 * commands change the service itself. `OnNext` keeps `Items` in step with the service's Added,
 * Removed and Modified notifications.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Visualizations;

namespace ElleVo.Tiles3D.ViewModels
{
    internal class TilesServiceViewModel : SaveableScreen, IObserver<TilesUpdateArgs>
    {
        private readonly Tiles3DService _service;
        private readonly IDtmService _dtmService;
        private TileSetViewModel _selectedItem;


        public TilesServiceViewModel(Tiles3DService service, IDtmService dtmService, DialogButtons dialogButtons) : 
            base(dialogButtons)
        {
            DisplayName = "Tiles Service";
            _service = service;
            _dtmService = dtmService;

            Items = new BindableCollection<TileSetViewModel>();
            Items.AddRange(service.TileSets.Select(s => new TileSetViewModel(s, service.ColorMapConfigs)));
            // `SelectedItem` is null when the service has no tile sets.
            SelectedItem = Items.FirstOrDefault();
        }

        public BindableCollection<TileSetViewModel> Items { get; }

        public TileSetViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // A selection equal to the current one raises no notification.
                if (Equals(value, _selectedItem)) 
                    return;
                
                _selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public override bool HasChanges()
        {
            return Items.Any(s => s.HasChanges());
        }

        public override void SaveChanges()
        {

            // Only the Ids of items that actually changed are sent to the service.
            var updated = new List<Guid>();

            foreach (var t in Items)
            {
                if (!t.HasChanges()) continue;
                
                t.SaveChanges();
                updated.Add(t.Id);
            }

            // The service is notified before the configuration is saved.
            _service.NotifyUpdated(updated);

            _service.SaveTileSetConfig();
        }

        public override void RevertChanges()
        {
            foreach (var t in Items)
            {
                t.RevertChanges();
            }
        }


        public ICommand ImportFromFileCommand
        {
            // Each read of the property builds a new command. Import and create are allowed only
            // for supervisors.
            get { return new AsyncDelegateCommand(ImportFromFileAsync, () => Security.IsSupervisor); }
        }


        public ICommand CreateFromDtmCommand
        {
            get { return new AsyncDelegateCommand(CreateFromDtmAsync, () => Security.IsSupervisor); }
        }

        public ICommand RemoveItemCommand
        {
            get { return new AsyncDelegateCommand(RemoveAsync, CanRemove); }
        }


        public Task ImportFromFileAsync()
        {
            var fileName = FileHelpers.GetOpenFileName("Tile Index File (*.json)|*.json", "Open File", "");

            if (!string.IsNullOrEmpty(fileName))
            {
                // The tile set is identified by the folder of the chosen index file, not the file
                // itself. For example, picking "…\hills\index.json" gives a relative path ending
                // in "hills", and that becomes the name.
                var path = Path.GetDirectoryName(fileName).ToProjectRelativePath();

                var fileConfig = new TileSetConfig()
                {
                    Id = Guid.NewGuid(),
                    Description = "Tile Set",
                    InfoPath = path,
                    Name = Path.GetFileName(path)
                };

                // The view model does not add the item to `Items` here; it is added by the
                // service's Added notification in `OnNext`.
                _service.Add(new TileSet(fileConfig));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Removing needs both a selection and supervisor rights.
        /// </summary>
        public bool CanRemove()
        {
            return SelectedItem != null && Security.IsSupervisor;
        }

        public Task RemoveAsync()
        {
            _service.Remove(SelectedItem.Model);
            return Task.CompletedTask;
        }

        public async Task CreateFromDtmAsync()
        {
            var vm = new TerrainFromDtmConfigViewModel(_dtmService);

            var ret = DialogHelper.ShowDialog(vm);

            // A dialog result of false or null both cancel.
            if (ret != true)
                return;

            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                var progressVm = new ProgressDialogViewModel(cancellationTokenSource.Token, new CancelCommand(cancellationTokenSource))
                {
                    DisplayName = "Create Terrain from DTM"
                };

                try
                {

                    var windowsManager = IoC.Get<IWindowManager>();
                    // The progress window is shown without blocking, so the token source stays
                    // alive while the async work runs and can be cancelled from it.
                    windowsManager.ShowWindow(progressVm, null, new Dictionary<string, object>()
                    {
                        ["ShowInTaskbar"] = false, ["ResizeMode"] = ResizeMode.NoResize
                    });

                    await _service.CreateTerrainFromDtmAsync(new Tiles3DService.CreateTerrainFromDtmSpec()
                    {
                        Dtm = vm.SelectedDtm.Dtm,
                        OutputPath = vm.OutputPath,
                        Name = vm.Name,
                        Description = vm.Description
                    }, progressVm.Progress, cancellationTokenSource.Token);

                }
                finally
                {
                    // Runs on success, failure or cancellation, so the progress window is always
                    // closed before the token source is disposed.
                    progressVm.Progress.Report("Complete");
                    progressVm.TryClose(null);
                }
            }
            



        }

        public void OnNext(TilesUpdateArgs value)
        {
            foreach (var t in value.Added)
            {
                Items.Add(new TileSetViewModel(t, _service.ColorMapConfigs));
            }


            foreach (var t in value.Removed)
            {
                // Items are matched to tile sets by config Id.
                var vm = Items.FirstOrDefault(s => s.Id == t.Config.Id);

                if (vm != null)
                    Items.Remove(vm);
            }

            foreach (var t in value.Modified)
            {
                var vm = Items.FirstOrDefault(s => s.Id == t.Config.Id);

                // `UpdateModel` rebuilds that item's working copy from the new model, which drops
                // any unsaved edits to it.
                vm?.UpdateModel(t);
            }
        }

        public void OnError(Exception error)
        {
            
        }

        public void OnCompleted()
        {
            
        }
    }
}
