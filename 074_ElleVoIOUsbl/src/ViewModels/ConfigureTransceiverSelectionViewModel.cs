/*
 * Lets the user pick which transceiver a USBL decode strategy uses, from the fixed numbers 0 to 4.
 * The selection is loaded when a strategy is assigned and held on the page. SaveChanges writes it
 * back and RevertChanges reloads it.
 */
using System.Collections.Generic;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Usbl.Models;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class ConfigureTransceiverSelectionViewModel : ConfigurationPageViewModelBase
    {
        #region Fields

        private UsblDecodeStrategy strategy;
        private int selectedTransceiver;

        #endregion Fields

        #region Constructor & Destructor
        public ConfigureTransceiverSelectionViewModel(UsblDecodeStrategy strategy, string displayName)
        {
            DisplayName = displayName;
            // Assigning through the property is what loads the current selection, since the field
            // starts null.
            Strategy = strategy;
        }
        #endregion Constructor & Destructor

        #region Private Properties
        private UsblDecodeStrategy Strategy
        {
            get
            {
                return strategy;
            }
            set
            {
                if (value != strategy)
                {
                    strategy = value;
                    
                    // Runs only when a different strategy is assigned.
                    SelectedTransceiver = strategy.SelectedTransceiver;
                }
            }
        }

        #endregion Private Properties

        #region Public Properties

        public IEnumerable<int> AvailableTransceivers
        {
            get
            {
                // Five choices, 0 through 4; a stored value outside them still loads into
                // SelectedTransceiver.
                yield return 0;
                yield return 1;
                yield return 2;
                yield return 3;
                yield return 4;
            }
        }

        public int SelectedTransceiver
        {
            get
            {
                return selectedTransceiver;
            }
            set
            {
                // No range check and no equality check: any int is stored and notified.
                selectedTransceiver = value;
                NotifyOfPropertyChange(nameof(SelectedTransceiver));
            }
        }
        #endregion Public Properties

        #region Public methods

        public override void SaveChanges()
        {
            // Writes the page value back as it stands, with no range check here.
            Strategy.SelectedTransceiver = selectedTransceiver;
        }

        public override void RevertChanges()
        {
            // Assigning the same strategy does not pass the inequality check, so the selection is
            // reloaded from the strategy directly.
            SelectedTransceiver = strategy.SelectedTransceiver;
        }

        #endregion Public methods
    }
}
