namespace ElleVo.Acoustics.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Threading;

    using Framework;

    using Caliburn.Micro;

    using Common.Helpers;

    using Models;

    /// <summary>
    /// Represents a COMPATT 5 transponder parameter dialog.
    /// </summary>
    public class Compatt5ViewModel : BeaconViewModel
    {
        #region Fields

        /// <summary>
        /// Edited value, copied from the model in InitializeData and written back only by
        /// SaveChanges.
        /// </summary>
        private int address;
        private string channel;

        #endregion

        #region C'tor's

        /// <summary>
        /// Initializes a new instance of <see cref="Compatt5ViewModel"/> class.
        /// </summary>
        /// <param name="beacon">
        /// The COMPATT 5 to be displayed and edited by this dialog.
        /// </param>
        /// <param name="buttons">
        /// The operations that are applicable to this view model.
        /// </param>
        public Compatt5ViewModel(Compatt5 beacon, DialogButtons buttons)
            : base(beacon, buttons)
        {
            this.DisplayName = "Compatt 5";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the COMPATT 5 represented by this dialog.
        /// </summary>
        public Compatt5 Compatt5
        {
            get { return this.Beacon as Compatt5; }
        }

        /// <summary>
        /// Gets or sets the unit's hexadecimal address.
        /// </summary>
        public int Address
        {
            get { return this.address; }
            set
            {
                if (value != this.address)
                {
                    // Out-of-range input is clamped to the COMPATT 5 address limits rather than
                    // rejected, so the stored value may differ from what was typed.
                    this.address = MathHelpers.Clamp(value, Compatt5.MinAddress, Compatt5.MaxAddress);
                    // The name is rebuilt from the current name, address and channel so it keeps
                    // matching the edited address.
                    this.Name = Compatt5.FormatName(this.Name, this.address, this.channel);

                    // The change notice is queued on the dispatcher, so a binding reads the
                    // clamped value back after the current update has finished; a synchronous
                    // notice during that update could leave the typed out-of-range value on
                    // screen.
                    Dispatcher.CurrentDispatcher.BeginInvoke(
                        new Action(() => this.NotifyOfPropertyChange("Address")));
                }
            }
        }


        /// <summary>
        /// Gets the COMPATT's available HPR channels.
        /// </summary>
        public IEnumerable<string> HprChannels
        {
            get { return HprBeacon.Channels.Value; }
        }

        /// <summary>
        /// Gets or sets the COMPATT 5's HPR channel.
        /// </summary>
        public string Channel
        {
            get { return this.channel; }
            set
            {
                // Only a real change rebuilds the name and raises a notice, so setting the same
                // channel again has no effect.
                if (value != this.channel)
                {
                    this.channel = value;
                    // The name follows the edited channel the same way it follows the address.
                    this.Name = Compatt5.FormatName(this.Name, this.address, this.channel);
                    this.NotifyOfPropertyChange("Channel");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Notifies active items that it is time to manually
        /// update their View controls for display.
        /// </summary>
        public override void InitializeData()
        {
            // Fields are set directly instead of through the properties, so loading raises no
            // notices and does not rebuild the name.
            this.address = Compatt5.AddressInt;
            this.channel = Compatt5.Channel;
        }

        /// <summary>
        /// Determines if changes were made to this item.
        /// </summary>
        /// <returns>
        /// Value indicating if changes were made to this item.
        /// </returns>
        public override bool HasChanges()
        {
            // Compares the edited fields against the model, so editing a value and then setting it
            // back counts as no change.
            return base.HasChanges()
                || (this.address != Compatt5.AddressInt)
                || (this.channel != Compatt5.Channel);
        }

        /// <summary>
        /// Saves the changes made to this item.
        /// </summary>
        public override void SaveChanges()
        {
            // The base class saves only after the address and channel are written to the model.
            Compatt5.Channel = this.channel;
            Compatt5.AddressInt = this.address;
            base.SaveChanges();
        }
        #endregion
    }
}
