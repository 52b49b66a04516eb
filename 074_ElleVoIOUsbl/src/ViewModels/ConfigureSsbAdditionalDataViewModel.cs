/*
 * Edits the inclination axis choice and the X and Y scale factors of a PSIM SSB strategy's
 * additional info config. All edits go to WorkingConfig, a separate SsbAdditionalInfoConfig built
 * from the strategy's config. SaveChanges hands the strategy a new config built from
 * WorkingConfig, and RevertChanges replaces WorkingConfig with one built from the strategy.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Usbl.Models;

namespace ElleVo.IO.Usbl.ViewModels
{
    internal sealed class ConfigureSsbAdditionalDataViewModel : ConfigurationPageViewModelBase
    {
        public ConfigureSsbAdditionalDataViewModel(PsimSsbDecodeStrategy strategy, string displayName)
        {
            DisplayName = displayName;
            PsimSsbDecodeStrategy = strategy;
            // Working values are loaded here, once, from the strategy's current config.
            WorkingConfig = new SsbAdditionalInfoConfig(PsimSsbDecodeStrategy.SsbAdditionalInfoConfig);
        }

        public SsbAdditionalInfoConfig WorkingConfig { get; private set; }

        public PsimSsbDecodeStrategy PsimSsbDecodeStrategy { get; }

        public IEnumerable<Tuple<bool, string>> InclinationAxisOptions
        {
            get
            {
                // Options are pairs of a bool value and a string label, supplied by the config
                // type itself.
                return SsbAdditionalInfoConfig.InclinationAxisOptions;
            }
        }

        public bool InclinationAxisPitchRoll
        {
            get
            {
                return WorkingConfig.InclinationAxisPitchRoll;
            }
            set
            {
                // Each setter returns early on an equal value, so only real changes raise a
                // notification.
                if (WorkingConfig.InclinationAxisPitchRoll == value)
                {
                    return;
                }

                WorkingConfig.InclinationAxisPitchRoll = value;
                NotifyOfPropertyChange(nameof(InclinationAxisPitchRoll));
            }
        }

        public double XScaleFactor
        {
            get
            {
                return WorkingConfig.XScaleFactor;
            }
            set
            {
                if (WorkingConfig.XScaleFactor == value)
                {
                    return;
                }

                WorkingConfig.XScaleFactor = value;
                NotifyOfPropertyChange(nameof(XScaleFactor));
            }
        }

        public double YScaleFactor
        {
            get
            {
                return WorkingConfig.YScaleFactor;
            }
            set
            {
                if (WorkingConfig.YScaleFactor == value)
                {
                    return;
                }

                WorkingConfig.YScaleFactor = value;
                NotifyOfPropertyChange(nameof(YScaleFactor));
            }
        }

        public override void SaveChanges()
        {
            // A new instance is handed over, so further page edits to WorkingConfig do not change
            // the config the strategy now holds.
            PsimSsbDecodeStrategy.SsbAdditionalInfoConfig = new SsbAdditionalInfoConfig(WorkingConfig);
        }

        public override void RevertChanges()
        {
            // The new WorkingConfig is assigned without raising a change notification for it or
            // for the three properties that read it.
            WorkingConfig = new SsbAdditionalInfoConfig(PsimSsbDecodeStrategy.SsbAdditionalInfoConfig);
        }
    }
}
