/*
 * Lists a Lodestar system's ports, without the none port, and shows an editor for the selected one
 * as the conductor's single active item. Selecting a port builds a fresh PortViewModel through
 * PortViewModel.Create and activates it. Save, revert, validity and change checks all go to that
 * active item, with defaults when none is active.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Visibility = System.Windows.Visibility;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    sealed class PortsViewModel : Conductor<PortViewModel>.Collection.OneActive, ISaveableAsync
    {
        readonly LodestarSystem lodestarSystem;
        /// <summary>
        /// Static, so the choice is shared by every instance and restored the next time the ports
        /// screen is built.
        /// </summary>
        static string lastSelectedPortId;
        Port selectedPort;

        public PortsViewModel(LodestarSystem lodestarSystem)
        {
            this.lodestarSystem = lodestarSystem;
            DisplayName = "Ports";
        
            // Except also drops duplicate entries, since it is a set operation.
            Ports = new BindableCollection<Port>(lodestarSystem.Config.PortManager.AllPorts.Except(new []{lodestarSystem.Config.PortManager.NonePort}));
            // If the remembered id is no longer among the ports, or the list is empty, this yields
            // null. The field already holds null, so the setter returns early, nothing is
            // activated and ShowViewModel stays collapsed.
            SelectedPort = string.IsNullOrEmpty(lastSelectedPortId) ? Ports.FirstOrDefault() : Ports.FirstOrDefault(i => i.Id == lastSelectedPortId);
        }
        
        public BindableCollection<Port> Ports { get; }
        
        public Port SelectedPort
        {
            get => selectedPort;
            set
            {
                if (selectedPort == value)
                {
                    return;
                }
                selectedPort = value;
                lastSelectedPortId = selectedPort?.Id;
                NotifyOfPropertyChange(nameof(SelectedPort));
                // A new view model is created on every selection change, so unsaved edits made
                // under the previous port are not carried over.
                ActivateItem(PortViewModel.Create(selectedPort));
            }
        }
        
        public Visibility ShowViewModel => ActiveItem is null? Visibility.Collapsed : Visibility.Visible;

        public bool IsValid()
        {
            return ActiveItem?.IsValid() ?? true;
        }
        
        public bool HasChanges()
        {
            return ActiveItem?.HasChanges() ?? false;
        }

        public async System.Threading.Tasks.Task SaveChangesAsync()
        {
            // Nothing is sent to the device unless the active editor reports changes; save errors
            // are shown to the user and not rethrown.
            if (ActiveItem is null || !ActiveItem.HasChanges())
            {
                return;
            }
            try
            {
                await ActiveItem.SaveChangesAsync();
            }
            catch (TimeoutException e)
            {
                Trace.WriteLine(e);
                MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                MessageBox.Show("Error saving changes: "+e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void RevertChanges()
        {
            ActiveItem?.RevertChanges();
        }
    }
}
