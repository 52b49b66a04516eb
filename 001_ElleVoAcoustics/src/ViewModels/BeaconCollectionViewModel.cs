/*
 * Maintains a list of beacons mirrored from an IBeaconService, with the selected beacon shown in
 * its own editor view model. The service setter fills the list through the selector's filter, then
 * keeps it in step with the service's Added and Removed events. Add and delete commands change the
 * service, not the list, and the event handlers then update the list and move the selection. Save,
 * revert, validity and change checks all go to the selected beacon's editor, so only one beacon's
 * edits count at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Caliburn.Micro;

using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Acoustics.ViewModels
{
    public class BeaconCollectionViewModel : SaveableScreen
    {
        #region Fields

        /// <summary>
        /// The current service; its setter swaps event subscriptions, so assign through
        /// BeaconService rather than this field.
        /// </summary>
        IBeaconService beaconService;
        IBeaconSelector beaconSelector;
        /// <summary>
        /// The bound list, refilled from the service by the BeaconService setter and changed
        /// afterwards only by the Added and Removed handlers.
        /// </summary>
        BindableCollection<Beacon> beacons;
        Beacon selectedBeacon;
        /// <summary>
        /// The editor for selectedBeacon, built by BeaconViewModelFactory each time the selection
        /// changes.
        /// </summary>
        BeaconViewModel selectedBeaconVM;

        RelayCommand addItemCommand;
        RelayCommand deleteItemCommand;

        #endregion Fields

        #region Constructors

        public BeaconCollectionViewModel(IBeaconService beaconService, IBeaconSelector beaconSelector = null, DialogButtons dialogButtons = DialogButtons.OkCancel)
            : base(dialogButtons)
        {
            DisplayName = "Configure Beacons";

            beacons = new BindableCollection<Beacon>();
            // beaconSelector must be set before BeaconService, because the BeaconService setter
            // filters the service's beacons through it.
            this.beaconSelector = beaconSelector ?? new DefaultBeaconSelector();
            BeaconService = beaconService;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The order matters: it unhooks the old service and clears the list, then loads the new
        /// service's matching beacons, subscribes, and selects the first. Setting null detaches and
        /// empties the list.
        /// </summary>
        IBeaconService BeaconService
        {
            get { return beaconService; }
            set
            {
                if (beaconService != value)
                {
                    if (beaconService != null)
                    {
                        beaconService.Added -= OnBeaconAdded;
                        beaconService.Removed -= OnBeaconRemoved;
                        beacons.Clear();
                    }

                    beaconService = value;

                    if (beaconService != null)
                    {
                        // The selector's filter applies only to this initial load; beacons later
                        // raised through Added go into the list by OnBeaconAdded.
                        beacons.AddRange(beaconService.Beacons.Where(beaconSelector.BeaconSelector));

                        beaconService.Added += OnBeaconAdded;
                        beaconService.Removed += OnBeaconRemoved;

                        // On an empty list FirstOrDefault gives null, which clears the editor.
                        SelectedBeacon = beacons.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Appends the new beacon and selects it, so a just-added beacon opens straight away in the
        /// editor.
        /// </summary>
        void OnBeaconAdded(object sender, EventArgs<Beacon> item)
        {
            if (item != null && item.Value != null)
            {
                beacons.Add(item.Value);
                SelectedBeacon = item;
            }
        }

        /// <summary>
        /// Selection moves only when the removed beacon was the selected one. Its index is read
        /// before removal and then clamped to the shorter list, so the next beacon, or else the new
        /// last one, takes its place.
        /// </summary>
        void OnBeaconRemoved(object sender, EventArgs<Beacon> item)
        {
            if (item == null)
            {
                return;
            }

            Beacon beacon = item.Value;

            int index = -1;
            if (beacon == selectedBeacon)
            {
                index = beacons.IndexOf(beacon);
            }

            beacons.Remove(beacon);

            // Example: list [A, B, C] with C selected at index 2; after removal the count is 2,
            // the index is clamped to 1 and B is selected. If A was the only beacon, the index
            // becomes -1 and the selection is cleared.
            if (index != -1)
            {
                if (index >= beacons.Count)
                {
                    index = beacons.Count - 1;
                }

                if (index >= 0)
                {
                    SelectedBeacon = beacons[index];
                }
                else
                {
                    SelectedBeacon = null;
                }
            }
        }

        /// <summary>
        /// Labels for the add command; each one is passed to CreateItem as the command parameter.
        /// </summary>
        public IEnumerable<string> NewItemTypes
        {
            get { return beaconSelector.NewItemTypes; }
        }

        /// <summary>
        /// Replacing the list here does not reload it from the service or change the event
        /// subscriptions.
        /// </summary>
        public BindableCollection<Beacon> Beacons
        {
            get { return beacons; }
            set
            {
                if (beacons != value)
                {
                    beacons = value;
                    NotifyOfPropertyChange(() => Beacons);
                }
            }
        }

        public Beacon SelectedBeacon
        {
            get { return selectedBeacon; }
            // Each change of selection builds a fresh editor with no dialog buttons. A beacon type
            // the factory does not know throws ArgumentException from here.
            set
            {
                if (value != selectedBeacon)
                {
                    selectedBeacon = value;

                    if (selectedBeacon != null)
                    {
                        SelectedBeaconVM = BeaconViewModelFactory.Create(selectedBeacon, DialogButtons.None);
                    }
                    else
                    {
                        SelectedBeaconVM = null;
                    }

                    NotifyOfPropertyChange(() => SelectedBeacon);
                }
            }
        }

        public BeaconViewModel SelectedBeaconVM
        {
            get { return selectedBeaconVM; }
            // The outgoing editor is deactivated with close set to true before the new one is
            // activated, so only one editor is active at a time.
            set
            {
                if (value != selectedBeaconVM)
                {
                    if (selectedBeaconVM != null)
                    {
                        selectedBeaconVM.TryDeactivate(true);
                    }

                    selectedBeaconVM = value;

                    if (selectedBeaconVM != null)
                    {
                        selectedBeaconVM.TryActivate();
                    }

                    NotifyOfPropertyChange(() => SelectedBeaconVM);
                }
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Built once on first access and reused afterwards; it can run only for administrators.
        /// </summary>
        public ICommand AddItemCommand
        {
            get
            {
                if (addItemCommand == null)
                {
                    addItemCommand = new RelayCommand(param => AddItem(param), param => CanAddItem(param));
                }

                return addItemCommand;
            }
        }

        /// <summary>
        /// Builds a new beacon of the named type without adding it. A non-string or unknown
        /// parameter returns null. Most types take their address or channel from the last beacon of
        /// a given type already in the service, through FindNext on that type's option list.
        /// </summary>
        Beacon CreateItem(object param)
        {
            string paramString = param as string;
            switch (paramString)
            {
                case "Compatt 6":
                    string cAddress = Compatt6.AddressOptions.First();
                    Compatt6 cItem = new Compatt6()
                    {
                        Address = cAddress,
                        Name = cAddress
                    };

                    // attempt to increment address based on previous beacon
                    Compatt6 cIncrement = beaconService.Beacons.OfType<Compatt6>().LastOrDefault();
                    if (cIncrement != null)
                    {
                        // If FindNext fails, the exception is ignored and the new beacon keeps the
                        // first address option as both address and name.
                        try
                        {
                            string increment = Compatt6.AddressOptions.FindNext(i => i == cIncrement.Address);
                            cItem.Address = increment;
                            cItem.Name = increment;
                        }
                        catch
                        {

                        }
                    }

                    return cItem;

                case "DPTi 6":
                    string dAddress = Compatt6.AddressOptions.First();
                    DPTi6 dItem = new DPTi6()
                    {
                        Address = dAddress,
                        Name = dAddress
                    };

                    // attempt to increment address based on previous beacon
                    Compatt6 dIncrement = beaconService.Beacons.OfType<Compatt6>().LastOrDefault();
                    if (dIncrement != null)
                    {
                        try
                        {
                            string increment = Compatt6.AddressOptions.FindNext(i => i == dIncrement.Address);
                            dItem.Address = increment;
                            dItem.Name = increment;
                        }
                        catch
                        {

                        }
                    }

                    return dItem;

                case "Marker 6":
                    string mAddress = Compatt6.AddressOptions.First();
                    Marker6 mItem = new Marker6()
                    {
                        Address = mAddress,
                        Name = mAddress
                    };

                    // attempt to increment address based on previous beacon
                    Compatt6 mIncrement = beaconService.Beacons.OfType<Compatt6>().LastOrDefault();
                    if (mIncrement != null)
                    {
                        try
                        {
                            string increment = Compatt6.AddressOptions.FindNext(i => i == mIncrement.Address);
                            mItem.Address = increment;
                            mItem.Name = increment;
                        }
                        catch
                        {

                        }
                    }

                    return mItem;

                case "Compatt 5":
                    Compatt5 compatt5 = new Compatt5();

                    // attempt to increment channel onto previous beacon
                    Compatt5 compatt5Increment = beaconService.Beacons.OfType<Compatt5>().LastOrDefault();
                    if (compatt5Increment != null)
                    {
                        // This case has no try block, so a FindNext or parse failure goes up to
                        // AddItem, which reports it.
                        string increment = HprBeacon.Channels.Value.FindNext(i => i == compatt5Increment.Channel);
                        compatt5.Channel = increment;
                        // The address is the channel string without its first character, read as
                        // an integer; for example, a channel such as "A14" gives 14.
                        compatt5.AddressInt = int.Parse(increment.Substring(1));
                        compatt5.Name = Compatt5.FormatName(string.Empty, compatt5.AddressInt, compatt5.Channel);
                    }

                    return compatt5;

                case "HPR":
                    HprBeacon hprBeacon = new HprBeacon();

                    // attempt to increment address onto previous beacon
                    HprBeacon hprIncrement = beaconService.Beacons.OfType<HprBeacon>().LastOrDefault();
                    if (hprIncrement != null)
                    {
                        string increment = HprBeacon.Channels.Value.FindNext(i => i == hprIncrement.Channel);
                        hprBeacon.Channel = increment;
                        hprBeacon.Name = HprBeacon.FormatName(string.Empty, hprBeacon.Channel);
                    }

                    return hprBeacon;

                case "SST":
                    SstBeacon sstBeacon = new SstBeacon();

                    // attempt to increment channel onto previous beacon
                    SstBeacon sstIncrement = beaconService.Beacons.OfType<SstBeacon>().LastOrDefault();
                    if (sstIncrement != null)
                    {
                        // Only the interrogate channel moves on; the reply channel is copied
                        // unchanged from the previous SST beacon.
                        string increment = SstBeacon.InterrogateChannels.Value.FindNext(i => i == sstIncrement.InterrogateChannel);
                        sstBeacon.InterrogateChannel = increment;
                        sstBeacon.ReplyChannel = sstIncrement.ReplyChannel;
                        sstBeacon.Name = SstBeacon.FormatName(string.Empty, sstBeacon.InterrogateChannel, sstBeacon.ReplyChannel);
                    }

                    return sstBeacon;

                case "WSM":
                    WsmBeacon wsmBeacon = new WsmBeacon();

                    // attempt to increment channel onto previous beacon
                    WsmBeacon wsmIncrement = beaconService.Beacons.OfType<WsmBeacon>().LastOrDefault();
                    if (wsmIncrement != null)
                    {
                        string increment = WsmBeacon.InterrogateChannels.FindNext(i => i == wsmIncrement.InterrogateChannel);
                        wsmBeacon.InterrogateChannel = increment;

                        // The previous reply channel is copied only when the new interrogate
                        // channel is not one that WsmBeacon.IsHprChannel accepts.
                        if (!WsmBeacon.IsHprChannel(wsmBeacon.InterrogateChannel))
                        {
                            wsmBeacon.ReplyChannel = wsmIncrement.ReplyChannel;
                        }

                        wsmBeacon.Name = WsmBeacon.FormatName(string.Empty, wsmBeacon.InterrogateChannel, wsmBeacon.ReplyChannel);
                    }

                    return wsmBeacon;

                // Generic USBL beacons are created with their defaults and nothing is carried over
                // from earlier ones.
                case "Generic USBL":
                    GenericUsblBeacon genericUsblBeacon = new GenericUsblBeacon();
                    return genericUsblBeacon;

                case "SST 6":
                    Sst6Beacon sst6Beacon = new Sst6Beacon();
                    Sst6Beacon lastBeacon = beaconService.Beacons.OfType<Sst6Beacon>().LastOrDefault();

                    if (lastBeacon != null)
                    {
                        string increment = Sst6Beacon.Addresses.FindNext(i => i == lastBeacon.Address);

                        // The name is copied from the previous SST 6 beacon, while the address
                        // moves on to the FindNext result.
                        sst6Beacon.Name = lastBeacon.Name;
                        sst6Beacon.Address = increment;
                    }

                    return sst6Beacon;
            }

            return default(Beacon);
        }

        /// <summary>
        /// Any exception from building or adding the beacon is shown in a message box using its
        /// base exception's message, so the command never throws.
        /// </summary>
        void AddItem(object param)
        {
            try
            {
                Beacon item = CreateItem(param);
                if (item != null)
                {
                    // The list and selection change in OnBeaconAdded when the service raises
                    // Added, not here.
                    beaconService.Add(item);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Failed to add new item. {0}", e.GetBaseException().Message));
            }

        }

        bool CanAddItem(object param)
        {
            return Security.IsAdministrator;
        }

        public ICommand DeleteItemCommand
        {
            get
            {
                if (deleteItemCommand == null)
                {
                    deleteItemCommand = new RelayCommand(param => DeleteItem(), param => CanDeleteItem());
                }

                return deleteItemCommand;
            }
        }

        /// <summary>
        /// Asks for confirmation and then removes the beacon from the service. The list and the
        /// next selection come from OnBeaconRemoved when the service raises Removed.
        /// </summary>
        void DeleteItem()
        {
            if (selectedBeacon == null)
            {
                return;
            }

            if (MessageBox.Show(string.Format("You are about to delete item {0} \nDo you wish to continue?", selectedBeacon.Name), "Delete Item Confirmation", 
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    beaconService.Remove(selectedBeacon);
                }
                catch (Exception e)
                {
                    // selectedBeacon is read again here, so the name shown is whatever the
                    // selection is at that point.
                    MessageBox.Show(string.Format("Failed to remove beacon {0}. Error: {1}", selectedBeacon.Name, e.GetBaseException().Message), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        bool CanDeleteItem()
        {
            return Security.IsAdministrator;
        }

        /// <summary>
        /// Passed on to the selected editor; with nothing selected this does nothing.
        /// </summary>
        public void Cancel()
        {
            if (selectedBeaconVM != null)
            {
                selectedBeaconVM.Cancel();
            }
        }

        bool CanCancel()
        {
            return selectedBeaconVM != null && selectedBeaconVM.CanCancel();
        }

        #endregion Commands

        /// <summary>
        /// Closing sets BeaconService to null, which unsubscribes from the service events and
        /// empties the list. Deactivating without closing keeps both.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            if (close)
            {
                BeaconService = null;
            }
        }

        /// <summary>
        /// Only the selected beacon's editor is saved; beacons that are not selected have no
        /// editor.
        /// </summary>
        public override void SaveChanges()
        {
            if (selectedBeaconVM != null)
            {
                selectedBeaconVM.SaveChanges();
            }
        }

        /// <summary>
        /// Valid when nothing is selected; otherwise the selected editor decides.
        /// </summary>
        public override bool IsValid()
        {
            return selectedBeaconVM == null || selectedBeaconVM.IsValid();
        }

        /// <summary>
        /// Reports no changes when nothing is selected.
        /// </summary>
        public override bool HasChanges()
        {
            return selectedBeaconVM != null && selectedBeaconVM.HasChanges();
        }

        public override void RevertChanges()
        {
            if (selectedBeaconVM != null)
            {
                selectedBeaconVM.RevertChanges();
            }
        }
    }
}
