/*
 * Edits the Channel of a GenericUsblBeacon on top of the base beacon editor, keeping the edited
 * value in a field until SaveChanges writes it back to the model.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class GenericUsblBeaconViewModel : BeaconViewModel
    {
        #region Constructors

        public GenericUsblBeaconViewModel(GenericUsblBeacon beacon, DialogButtons buttons) 
            : base(beacon, buttons)
        {
            DisplayName = "Generic USBL";
        }
        #endregion

        #region Properties

        public GenericUsblBeacon GenericUsblBeacon { get { return Beacon as GenericUsblBeacon; } }

        //Configuration
        public string Channel
        {
            get { return channel; }
            set
            {
                if (value != channel)
                {
                    channel = value; 
                    NotifyOfPropertyChange("Channel");
                    // Address is computed from the same channel field, so it is announced together
                    // with Channel.
                    NotifyOfPropertyChange(nameof(Address));
                }
            }
        }

        public string Address
        {
            // Has no storage of its own and always shows the current channel value.
            get { return channel; }
        }
        #endregion

        #region BeaconViewModel Methods

        public override void InitializeData()
        {
            // Going through the setter raises change notifications, so bound fields refresh when
            // the model is reloaded.
            Channel = GenericUsblBeacon.Channel;
        }

        public override bool HasChanges()
        {
            // Reports unsaved edits when either the base beacon fields or the channel differ from
            // the model.
            if (base.HasChanges() ||
                channel != GenericUsblBeacon.Channel)
            {
                return true;
            }
            return false;
        }

        public override void SaveChanges()
        {
            // The channel is written to the model before the base class saves the shared beacon
            // fields.
            GenericUsblBeacon.Channel = channel;
            base.SaveChanges();
        }
        #endregion

        #region Member Fields

        private string channel;
        #endregion
    }
}
