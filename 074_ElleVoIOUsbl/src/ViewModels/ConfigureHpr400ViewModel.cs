/*
 * Presents one choice between filtered and raw USBL data for an HPR 400 decode strategy. The
 * choice is held in a single flag that backs two opposite properties. Assigning the strategy loads
 * the flag from its UseUsblDataType. Edits stay on the page until SaveChanges writes them back,
 * and RevertChanges reloads them from the strategy.
 */
using ElleVo.IO.Usbl.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class ConfigureHpr400ViewModel : ConfigurationPageViewModelBase
    {
        #region Fields

        private Hpr400DecodeStrategy strategy;
        private bool useFilteredData;

        #endregion Fields

        #region Constructor & Destructor

        public ConfigureHpr400ViewModel(UsblDecodeStrategy strategy, string displayName) : base()
        {
            // A strategy of another type casts to null, which equals the unset field, so the
            // Strategy setter loads nothing.
            Strategy = strategy as Hpr400DecodeStrategy;
            DisplayName = displayName;
        }

        #endregion Constructor & Destructor

        #region Private Properties
        private Hpr400DecodeStrategy Strategy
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
                    // Filtered maps to true; any other data type shows as raw.
                    UseFilteredData = strategy.UseUsblDataType == UsblData.UsblDataTypes.Filtered;
                }
            }
        }
        #endregion Private Properties
        #region Public Properties
        public bool UseFilteredData
        {
            get
            {
                return useFilteredData;
            }
            set
            {
                if (value != useFilteredData)
                {                
                    useFilteredData = value;
                    // Both properties read the one field, so a change through either is announced
                    // for both.
                    NotifyOfPropertyChange(nameof(UseFilteredData));
                    NotifyOfPropertyChange(nameof(UseRawData));
                }
            }
        }

        public bool UseRawData
        {
            get
            {
                return !useFilteredData;
            }
            set
            {
                // A change is needed only when the requested raw value equals the filtered flag.
                // With filtered true, setting raw to true makes filtered false, while setting raw
                // to false leaves it unchanged.
                if (value == useFilteredData)
                {
                    useFilteredData = !value;
                    NotifyOfPropertyChange(nameof(UseFilteredData));
                    NotifyOfPropertyChange(nameof(UseRawData));
                }
            }
        }
        #endregion Public Properties
        #region Public methods
        public override bool IsValid()
        {
            return true;
        }
        public override void SaveChanges()
        {
            // Both radio buttons are backed by the one flag, so filtered maps to Filtered and
            // anything else is written as Raw.
            Strategy.UseUsblDataType = useFilteredData ? UsblData.UsblDataTypes.Filtered : UsblData.UsblDataTypes.Raw;
        }

        public override void RevertChanges()
        {
            // Reload the flag from the strategy, discarding any unsaved toggles.
            UseFilteredData = strategy.UseUsblDataType == UsblData.UsblDataTypes.Filtered;
        }
        #endregion Public methods
    }
}
