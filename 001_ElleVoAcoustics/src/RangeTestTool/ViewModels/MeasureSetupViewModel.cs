/*
 * Abstract base for the range-test setup screens. The constructor fills AvailableBeacons with view
 * models for the service's Compatt6 beacons. It then keeps that list in step with the service's
 * Added and Removed events, applying changes through the application dispatcher. Subclasses define
 * the selection, execute checks, warnings, CIS codes and the transceiver request, while the
 * configure command opens a beacon dialog over the same service.
 */
using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElleVo.Acoustics.RangeTestTool.ViewModels
{
    public abstract class MeasureSetupViewModel : Caliburn.Micro.Screen
    {
        /// <summary>
        /// Backing field for BeaconProvider; event handlers are attached and detached only through
        /// the property setter.
        /// </summary>
        private IBeaconService beaconProvider;
        private RelayCommand configureBeaconsCommand;

        public abstract bool CanExecute { get; }
        public abstract string Warnings { get; }
        public abstract bool AllSelectedHaveConfigurationStatus { get; }
        public abstract IEnumerable<CIS> CISCodes { get; }

        public abstract G6TransceiverRequest GetRequest(TimeSpan receiveWait);

        public MeasureSetupViewModel(IBeaconService beaconProvider)
        {
            AvailableBeacons = new AddRangeObservableCollection<Compatt6ViewModel>();

            //Add the Beacon VMs
            foreach (var beacon in beaconProvider.Beacons.Where(s => s is Compatt6))
            {
                AvailableBeacons.Add(new Compatt6ViewModel((Compatt6)beacon, DialogButtons.None));
            }

            // Assigning through the property rather than the field is what subscribes
            // OnBeaconAdded and OnBeaconRemoved, after the initial list is built.
            this.BeaconProvider = beaconProvider;
        }

        public IBeaconService BeaconProvider
        {
            get
            {
                return beaconProvider;
            }
            set
            {
                // Assigning the same instance does nothing, so handlers are never subscribed
                // twice; on a swap the old provider is unhooked before the new one is hooked.
                if (beaconProvider != value)
                {
                    if (beaconProvider != null)
                    {
                        beaconProvider.Added -= OnBeaconAdded;
                        beaconProvider.Removed -= OnBeaconRemoved;
                    }

                    beaconProvider = value;

                    if (beaconProvider != null)
                    {
                        beaconProvider.Added += OnBeaconAdded;
                        beaconProvider.Removed += OnBeaconRemoved;
                    }
                }
            }
        }

        private void OnBeaconRemoved(object sender, EventArgs<Beacon> e)
        {
            // Matches by Id rather than by reference, because the list holds view models wrapping
            // beacons, not the beacons themselves; only the first match is removed.
            var found = AvailableBeacons.FirstOrDefault(s => s.Id == e.Value.Id);

            if (found != null)
            {
                // The event may arrive off the UI thread, so the collection change goes through
                // the application dispatcher at Background priority.
                Application.Current.Dispatcher.InvokeIfRequired(() => AvailableBeacons.Remove(found), DispatcherPriority.Background);
            }   
        }

        private void OnBeaconAdded(object sender, EventArgs<Beacon> e)
        {
            // Beacons of other types are ignored, the same filter the constructor applies.
            if (e.Value is Compatt6)
            {
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                {
                    AvailableBeacons.Add(new Compatt6ViewModel(e.Value as Compatt6, DialogButtons.None));
                }, DispatcherPriority.Background);
                
            }
        }

        public AddRangeObservableCollection<Compatt6ViewModel> AvailableBeacons { get; set; }

        /// <summary>
        /// Virtual so a subclass can derive the selection instead of storing it;
        /// MeasureRangeSetupViewModel builds it from its target.
        /// </summary>
        public virtual System.Collections.ObjectModel.ObservableCollection<Compatt6ViewModel> SelectedBeacons { get; set; }

       
        /// <summary>
        /// Default timeout counts one interrogation cycle and one beacon, using the transceiver's
        /// receive wait and blocking period; MeasureMultiSetupViewModel overrides this with real
        /// cycle and beacon counts.
        /// </summary>
        public virtual TimeSpan GetTimeout(G6TransceiverController transceiverController, PowerGain transceiverPG, PowerGain compattPG)
        {
            return transceiverController.GetTimeOutSI(transceiverPG.ReceiveWaitTime, transceiverPG.BlockingPeriod, 1, 1);
        }


        #region Commands and Events
        /// <summary>
        /// Created on first access and cached, so bindings always see the same command instance.
        /// </summary>
        public ICommand ConfigureBeaconsCommand => configureBeaconsCommand ?? (configureBeaconsCommand = new RelayCommand(param => ConfigureBeacons(), param => CanConfigureBeacons()));
 
        #endregion

        #region Methods

        private void ConfigureBeacons()
        {
            // Window settings for a fixed-size tool window that sizes to its content and stays out
            // of the taskbar.
            var config = new Dictionary<string, object> { { "WindowStyle", WindowStyle.ToolWindow }, { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize }, { "SizeToContent", SizeToContent.WidthAndHeight } };
            // The dialog is given the same service whose Added and Removed events this view model
            // listens to.
            Framework.DialogHelper.ShowDialog(new BeaconCollectionDialogViewModel(beaconProvider, new BeaconSelector6G()), null, config);
        }

        public bool CanConfigureBeacons()
        {
            return true;
        }

      
        #endregion

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
        }


    }
}
