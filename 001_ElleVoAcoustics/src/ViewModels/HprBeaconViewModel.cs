/*
 * Edits an HPR beacon's channel on top of BeaconViewModel and validates input through
 * IDataErrorInfo. The channel is edited in a local field that InitializeData seeds from the model.
 * HasChanges compares that field with the model, and SaveChanges writes it back. Validation runs
 * when the indexer is queried for a property; each query sets or clears that property's bit in a
 * flags field. IsError then reports whether any bit is still set, so it reflects only properties
 * that have already been queried.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ElleVo.Acoustics.ViewModels
{
    public class HprBeaconViewModel : BeaconViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Each property gets its own bit, so several properties can be in error at once and each
        /// can be cleared on its own.
        /// </summary>
        [Flags]
        private enum PropertyFields
        {
            Description = 1,
            Channel = 2
        }

        private string channel;

        private PropertyFields propertyError;
        private bool error;

        public HprBeaconViewModel(HprBeacon beacon, DialogButtons buttons)
            : base(beacon, buttons)
        {
            this.DisplayName = "HPR Beacon";
        }

        public HprBeacon HprBeacon => Beacon as HprBeacon;

        public IEnumerable<string> Channels => HprBeacon.Channels.Value;

        public string Channel
        {
            get => channel;
            set
            {
                if (value != channel)
                {
                    channel = value;
                    // Changing the channel also rewrites Name through HprBeacon.FormatName, and
                    // Address is raised as well because it simply returns the channel.
                    Name = HprBeacon.FormatName(Name, channel);
                    NotifyOfPropertyChange(() => Channel);
                    NotifyOfPropertyChange(() => Address);
                }
            }
        }

        public string Address => channel;

        public override void InitializeData()
        {
            // Goes through the setter rather than the field, so Name is reformatted and
            // notifications fire whenever the model's channel differs from the current field.
            Channel = HprBeacon.Channel;
            NotifyOfPropertyChange("Tat");
        }

        public override bool HasChanges()
        {
            // A change counts if the base view model reports one or if the edited channel differs
            // from the model's.
            if (base.HasChanges() || channel != HprBeacon.Channel)
            {
                return true;
            }
            return false;
        }

        public override void SaveChanges()
        {
            HprBeacon.Channel = channel;

            base.SaveChanges();
        }

        /// <summary>
        /// Returns null because errors are reported only per property, through the indexer.
        /// </summary>
        public string Error => null;

        public bool IsError() => error;

        public string this[string property]
        {
            get
            {
                string result = null;
                switch (property)
                {
                    case "Description":
                        {
                            if (string.IsNullOrEmpty(Description))
                            {
                                result = "Please enter a description";
                                propertyError |= PropertyFields.Description;
                            }
                            else
                            {
                                propertyError &= ~PropertyFields.Description;
                            }
                        }
                        break;

                    case "Channel":
                        {
                            // A valid code is exactly three characters: a B in either case
                            // followed by two digits. For example, "b12" passes this check and
                            // "B1" or "C12" fail it.
                            if (string.IsNullOrEmpty(Channel) ||
                                Channel.Count() != 3 ||
                                !Channel.ToUpper().StartsWith("B") ||
                                !char.IsDigit(Channel[1]) ||
                                !char.IsDigit(Channel[2]))
                            {
                                result = "Please Specify a channel in the format B##";
                                propertyError |= PropertyFields.Channel;
                            }
                            else if (Channel[1] == Channel[2])
                            {
                                result = "Invalid HPR Code - double digits are not valid";
                                propertyError |= PropertyFields.Channel;
                            }
                            else if (Channel[1] == '9' || Channel[2] == '9')
                            {
                                result = "Invalid HPR400 Code";
                                propertyError |= PropertyFields.Channel;
                            }
                            else if (Channel[1] == '0')
                            {
                                result = "Invalid HPR400 Code, codes B01 - B09 are reserved for HPR300";
                                propertyError |= PropertyFields.Channel;
                            }
                            else
                            {
                                propertyError &= ~PropertyFields.Channel;
                            }
                        }
                        break;

                    default:
                        break;
                }

                // Recomputed after every query from all bits, including those set by earlier
                // queries for other properties.
                error = propertyError > 0;
                return result;
            }
        }
    }
}
