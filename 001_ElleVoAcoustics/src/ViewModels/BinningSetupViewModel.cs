/*
 * Holds the binning choice, pressure or depth, and a step size for each, for a binning setup
 * dialog. Changing the option also signals IsPressure and IsDepth, so views bound to either flag
 * refresh. The values stay in these properties: SaveChanges and RevertChanges do nothing, and
 * HasChanges always reports false.
 */
using System;

using Caliburn.Micro;

using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class BinningSetupViewModel : SaveableScreen
    {
        BinningOption selectedBinningOption;
        Pressure binningInterval;
        Length binningDepth;

        public BinningSetupViewModel(DialogButtons buttons = DialogButtons.OkCancelHelp)
            : base(buttons)
        {
            DisplayName = "Binning Setup";

            // Pairs each option with the label shown for it.
            BinningOptions = new BindableCollection<Tuple<BinningOption, string>>
                {
                    Tuple.Create(BinningOption.Pressure, "Pressure"),
                    Tuple.Create(BinningOption.Depth, "Depth")
                };

            // Defaults are a 5 decibar pressure interval and a 5 metre depth interval;
            // selectedBinningOption keeps the enum's default value.
            BinningInterval = Pressure.FromDecibars(5);

            BinningDepth = Length.FromMetres(5);
        }

        public BindableCollection<Tuple<BinningOption, string>> BinningOptions { get; }

        public BinningOption SelectedBinningOption
        {
            get { return selectedBinningOption; }
            set
            {
                // An unchanged value returns early, so no notifications are raised for it.
                if (value == selectedBinningOption)
                {
                    return;
                }

                selectedBinningOption = value;

                NotifyOfPropertyChange(() => SelectedBinningOption);
                NotifyOfPropertyChange(() => IsDepth);
                NotifyOfPropertyChange(() => IsPressure);
            }
        }

        public bool IsPressure
        {
            get { return SelectedBinningOption == BinningOption.Pressure; }
        }

        public bool IsDepth
        {
            // Any option other than Pressure counts as depth.
            get { return !IsPressure; }
        }

        public Pressure BinningInterval
        {
            get { return binningInterval; }
            set
            {
                // Uses Equals on the unit value, so an equal interval raises no notification.
                if (value.Equals(binningInterval))
                {
                    return;
                }

                binningInterval = value;

                NotifyOfPropertyChange(() => BinningInterval);
            }
        }

        public Length BinningDepth
        {
            get { return binningDepth; }
            set
            {
                if (value.Equals(binningDepth))
                {
                    return;
                }

                binningDepth = value;

                NotifyOfPropertyChange(() => BinningDepth);
            }
        }

        public override bool HasChanges()
        {
            return false;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }
    }
}
