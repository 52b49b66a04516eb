/*
 * Dialog screen for managing all vehicles of an IVehicleService. It keeps its own Vehicles
 * collection copied from the service, and RevertChanges rebuilds that copy after each add, remove
 * or import. One ConfigureVehicleViewModel at a time edits the selected vehicle, and
 * VehicleGlobalSettingsViewModel edits the service settings. Save and revert cover only those two
 * view models. Add runs a wizard for a new RealTimeVehicle, Remove deletes the selected vehicle
 * after confirmation, and Import reads vehicles from an XML file chosen by the user. All three go
 * straight to the service, and the three commands are limited to administrators.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Vehicles.Factories;
using ElleVo.Vehicles.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Vehicles.ViewModels
{
    public class ConfigureVehiclesViewModel : SaveableScreen
    {
        private IVehicleService vehicleService;
        private Vehicle selectedVehicle;
        private ConfigureVehicleViewModel selectedItem;
        private ICommand addCommand;
        private ICommand removeCommand;
        private ICommand importCommand;

        public ConfigureVehiclesViewModel(IVehicleService vehicleService) : base(DialogButtons.OKCancel)
        {
            DisplayName = "Configure Vehicles";

            this.vehicleService = vehicleService;

            Vehicles = new AddRangeObservableCollection<Vehicle>();
            // The list is filled once from the service here; afterwards it only changes through
            // Remove or RevertChanges.
            Vehicles.AddRange(vehicleService.Vehicles);

            // With no vehicles this sets SelectedVehicle to null, which leaves SelectedItem null
            // as well.
            SelectedVehicle = Vehicles.FirstOrDefault();

            VehicleGlobalSettingsVM = new VehicleGlobalSettingsViewModel(vehicleService.Settings);
        }

        public VehicleGlobalSettingsViewModel VehicleGlobalSettingsVM { get; set; }

        public AddRangeObservableCollection<Vehicle> Vehicles { get; set; }

        public Vehicle SelectedVehicle
        {
            get => selectedVehicle;
            set
            {
                // There is no equality check, so assigning the same vehicle again still builds a
                // fresh ConfigureVehicleViewModel and drops any unsaved edits in the old one.
                selectedVehicle = value;
                if (selectedVehicle != null)
                    SelectedItem = new ConfigureVehicleViewModel(selectedVehicle);
                else
                    SelectedItem = null;
                NotifyOfPropertyChange("SelectedVehicle");
            }
        }

        public ConfigureVehicleViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (value != selectedItem)
                {
                    if (selectedItem != null)
                    {
                        // The previous editor is deactivated with close set to true before the new
                        // one is activated, so only one vehicle editor is active at a time; its
                        // pending edits are not saved here.
                        ScreenExtensions.TryDeactivate(selectedItem, true);
                    }
                    selectedItem = value;
                    if (selectedItem != null)
                    {
                        ScreenExtensions.TryActivate(selectedItem);
                    }
                    NotifyOfPropertyChange("SelectedItem");
                }
            }
        }

        public DialogButtonsViewModel Buttons { get; private set; }

        /// <summary>
        /// Reports changes when the selected editor or the global settings have edits, or when the
        /// local list differs from the service list. SequenceEqual also counts a different order as
        /// a change.
        /// </summary>
        public override bool HasChanges()
        {
            if (SelectedItem != null)
                if (SelectedItem.HasChanges())
                    return true;

            if (VehicleGlobalSettingsVM.HasChanges())
                return true;

            return !Vehicles.SequenceEqual(vehicleService.Vehicles);
        }

        /// <summary>
        /// Saving does not touch the Vehicles list, because Add, Remove and Import already apply
        /// their changes to the service directly.
        /// </summary>
        public override void SaveChanges()
        {
            if (VehicleGlobalSettingsVM.HasChanges())
                VehicleGlobalSettingsVM.SaveChanges();

            SelectedItem?.SaveChanges();
        }

        public override void RevertChanges()
        {
            if (VehicleGlobalSettingsVM.HasChanges())
                VehicleGlobalSettingsVM.RevertChanges();

            SelectedItem?.RevertChanges();
            // The local list is reset from the service's current vehicles; this is how Add, Remove
            // and Import refresh the list after changing the service.
            Vehicles.Reset(vehicleService.Vehicles);
        }

        /// <summary>
        /// Both commands are created on first access and cached; CanAdd and CanRemove act as their
        /// CanExecute checks.
        /// </summary>
        public ICommand AddCommand => addCommand ?? (addCommand = new RelayCommand(param => Add(), param => CanAdd()));
        public ICommand RemoveCommand => removeCommand ?? (removeCommand = new RelayCommand(param => Remove(), param => CanRemove()));

        /// <summary>
        /// Removal needs an administrator, a selected editor and a service. Only RealTimeVehicle
        /// and RemoteTelemetryVehicle qualify, so a plain RemoteVehicle cannot be removed here.
        /// </summary>
        public bool CanRemove()
        {
            return Security.IsAdministrator
                   && selectedItem != null
                   && vehicleService != null
                   && (selectedItem.Vehicle is RealTimeVehicle
                       || selectedItem.Vehicle is RemoteTelemetryVehicle);
        }

        public void Remove()
        {
            // The selection is copied once so that the confirmation dialog and the removal both
            // act on the same editor.
            var vehicleVm = selectedItem;
            if (vehicleVm != null)
            {
                var mbr = Framework.MessageBox.Show(
                    $"{LocalizedResources.Strings.DeleteVehicleConfirmationMessage} ({vehicleVm.Name})?",
                    LocalizedResources.Strings.DeleteVehicleConfirmationTitle,
                    Framework.MessageBoxButton.YesNo);

                if (mbr == Framework.MessageBoxResult.Yes)
                {
                    // The index is taken before removal so that the next selection keeps its
                    // position. For example, with three vehicles and the last one removed, index 2
                    // is clamped to Count-1 = 1. With a single vehicle, index becomes -1 and no
                    // new vehicle is selected.
                    var index = Vehicles.IndexOf(vehicleVm.Vehicle);
                    // The vehicle is unloaded from the service first, then removed from the local
                    // list, so HasChanges compares two lists that match again.
                    vehicleService.UnloadAndRemove(vehicleVm.Vehicle);
                    Vehicles.Remove(vehicleVm.Vehicle);

                    if (index >= Vehicles.Count)
                        index = Vehicles.Count - 1;
                    
                    if (index >= 0)
                        SelectedVehicle = Vehicles[index];
                    
                    // RevertChanges discards pending settings and editor edits and resets the list
                    // from the service after the removal.
                    RevertChanges();
                }
            }
        }

        public bool CanAdd()
        {
            return Security.IsAdministrator && CanAddRealtimeVehicle();
        }

        private bool CanAddRealtimeVehicle()
        {
            return vehicleService != null && vehicleService.CanAddRealtimeVehicle();
        }

        /// <summary>
        /// A new RealTimeVehicle with a fresh Guid is edited by six wizard pages with Priority 1 to
        /// 6. Only when the dialog returns true does each page save into the vehicle, after which
        /// the vehicle is loaded into the service. A null or false result discards it. Failures in
        /// building or showing the wizard are written to Trace and not rethrown.
        /// </summary>
        public void Add()
        {
            try
            {
                // Guid
                var vehicle = new RealTimeVehicle(Guid.NewGuid(), vehicleService.FileSyncService);

                // Wizard Pages
                var wizard = IoC.Get<WizardWindow>();
                wizard.DisplayName = "Add New Vehicle";
                wizard.Pages.Add(new AttributesPageWizardScreenViewModel(vehicle) { Priority = 1 });
                wizard.Pages.Add(new LabelConfigWizardScreenViewModel(vehicle) { Priority = 2 });
                wizard.Pages.Add(new OutlinePageWizardScreenViewModel(vehicle) { Priority = 3 });
                wizard.Pages.Add(new Configure3DPageWizardScreenViewModel(vehicle) { Priority = 4 });
                wizard.Pages.Add(new CalculationPageWizardScreenViewModel(vehicle) { Priority = 5 });
                wizard.Pages.Add(new ConfigureOffsetsPageWizardScreenViewModel(vehicle) { Priority = 6 });

               
                // Show wizard
                var result = DialogHelper.ShowDialog(wizard, null, new Dictionary<string, object>
                    {
                        {"ShowInTaskbar", false},
                        {"ResizeMode", ResizeMode.CanResize},
                        {"SizeToContent", SizeToContent.WidthAndHeight}
                    });

                if (result.HasValue && result.Value)
                {
                    foreach (var wizardScreen in wizard.Pages)
                        wizardScreen.Save();

                    if (vehicle != null)
                    {
                        try
                        {
                            // Load the new vehicle
                            vehicleService.LoadAndAdd(vehicle, true);
                            // The list is reset from the service, then the last entry of the reset
                            // list is selected.
                            RevertChanges();
                            SelectedVehicle = Vehicles.Last();
                        }
                        catch (Exception vehicleExc)
                        {
                            // A failure while loading the new vehicle is only traced; the dialog
                            // stays open with its previous list and selection.
                            Trace.WriteLine(vehicleExc.GetBaseException().Message + vehicleExc.GetBaseException().StackTrace);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to create new vehicle: {0}", ex.Message));
            }
        }

        /// <summary>
        /// DelegateResultCommand runs Import as a coroutine: each yielded IResult is executed
        /// before the method continues.
        /// </summary>
        public ICommand ImportCommand => importCommand ??
                                         (importCommand =
                                             new DelegateResultCommand(Import, CanImport));


        private bool CanImport()
        {
            return Security.IsAdministrator;
        }

        public IEnumerable<IResult> Import()
        {
            var ofd = new OpenFileDialog
            {
                Title = @"Select NavView Vehicles",
                DefaultExt = ".xml",
                Filter = "XML files (*.xml)|*.xml;",
                Multiselect = false
            };

            // The file dialog runs as a result. If the user cancels or the chosen path does not
            // exist, File.Exists is false and the import stops without changes.
            yield return new ShowCommonDialogResult(ofd);

            if (!File.Exists(ofd.FileName))
                yield break;

            var vm = new ImportVehiclesViewModel(vehicleService.FileSyncService);
            vm.LoadFromFile(ofd.FileName);

            // After this dialog closes, only entries whose Import flag is set are processed.
            yield return new ShowScreenDialogResult<ImportVehiclesViewModel>(vm, null, null);

            foreach (var item in vm.Vehicles)
            {
                if (!item.Import)
                    continue;

                // Vehicles are matched by Id against the service list; a duplicate gets a message
                // and is skipped, while the remaining entries are still processed.
                if (vehicleService.Vehicles.FirstOrDefault(i => i.Id == item.Vehicle.Id) != null)
                {
                    yield return new ShowMessageBoxResult($"Vehicle {item.Vehicle.Name} with Id: {item.Vehicle.Id} already exists in project");
                    continue;
                }
                
                string errorMsg = null;

                try
                {
                    switch (item.ImportVehicleType)
                    {
                        // If the service cannot take another real-time vehicle, the entry is
                        // skipped with no message. A source that is not a RealTimeVehicle is
                        // copied into a new RealTimeVehicle that keeps the same Id.
                        case ImportVehicleType.RealTime:
                            if (vehicleService.CanAddRealtimeVehicle())
                            {
                                // Add RealTimeVehicles Edits the current vehicle
                                if (item.Vehicle is RealTimeVehicle)
                                {
                                    vehicleService.LoadAndAdd(item.Vehicle);
                                }
                                else
                                {
                                    var realtimeVehicle = new RealTimeVehicle(item.Vehicle.Id, vehicleService.FileSyncService);
                                    realtimeVehicle.UpdateFrom(item.Vehicle);
                                    vehicleService.LoadAndAdd(realtimeVehicle);
                                }
                            }
                            break;
                        case ImportVehicleType.Telemetry:
                            vehicleService.LoadAndAdd(new RemoteTelemetryVehicle(item.Vehicle, vehicleService.FileSyncService));
                            break;
                        case ImportVehicleType.Remote:
                            vehicleService.LoadAndAdd(new RemoteVehicle(item.Vehicle, vehicleService.FileSyncService));
                            break;
                        default:
                            // An unknown import type throws here and, like any load failure, is
                            // turned into errorMsg by the catch below.
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception ex)
                {
                    // C# does not allow yield return inside a catch block, so the message is
                    // stored and yielded after the try block, and the loop goes on with the next
                    // vehicle.
                    errorMsg = "Error importing vehicle. " + ex.Message;
                }

                // After the loop, RevertChanges resets the local list from the service so that the
                // imported vehicles appear.
                if (errorMsg != null)
                    yield return new ShowMessageBoxResult(errorMsg);
            }

            // Refresh the vehicles list
            RevertChanges();
        }
    }
}
