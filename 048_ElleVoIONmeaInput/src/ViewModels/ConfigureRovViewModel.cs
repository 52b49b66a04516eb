/*
 * Extends the generic NMEA page for the ROV strategy with a length unit. It keeps its own
 * reference to the strategy alongside the base class. The unit and the base class's frequency
 * field are loaded on assignment and written back after the base saves.
 */
using System;
using System.Collections.Generic;

using Caliburn.Micro;

using ElleVo.Common.Units;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.Models;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class ConfigureRovViewModel : ConfigureNmeaViewModel
    {
        #region Private Fields

        private NmeaRovStrategy nmeaRovStrategy;
        private LengthUnit lengthUnit;

        #endregion

        #region Construction

        public ConfigureRovViewModel(NmeaRovStrategy nmeaRovStrategy)
            : base(nmeaRovStrategy, "ROV")
        {
            // The base constructor has already received the same strategy; this assignment also
            // loads the ROV-specific unit.
            this.NmeaRovStrategy = nmeaRovStrategy;
        }

        #endregion

        #region Public Properties

        public NmeaRovStrategy NmeaRovStrategy
        {
            get { return this.nmeaRovStrategy; }
            protected set
            {
                this.nmeaRovStrategy = value;
                // The frequency field is inherited from the base page, so this overwrites whatever
                // the base loaded with the ROV strategy's value.
                expectedUpdateFrequency = this.nmeaRovStrategy.ExpectedUpdateFrequency;
                LengthUnit = nmeaRovStrategy.LengthUnit;
            }
        }

        public IEnumerable<Tuple<LengthUnit, string>> LengthUnitOptions => LengthUnits.LengthUnitOptions;

        public LengthUnit LengthUnit
        {
            get => this.lengthUnit;
            set
            {
                if (value != this.lengthUnit)
                {
                    this.lengthUnit = value;
                    this.NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region Public Methods

        public override bool IsValid() => true;

        public override void SaveChanges()
        {
            // The base values are written first, then the ROV frequency and unit are written only
            // if they differ.
            base.SaveChanges();

            if (this.nmeaRovStrategy.ExpectedUpdateFrequency != expectedUpdateFrequency)
                nmeaRovStrategy.ExpectedUpdateFrequency = expectedUpdateFrequency;

            if (this.nmeaRovStrategy.LengthUnit != this.lengthUnit)
                this.nmeaRovStrategy.LengthUnit = this.lengthUnit;
        }

        public override void RevertChanges()
        {
            // Reassigning the held strategy reloads the frequency and unit and discards unsaved
            // edits.
            NmeaRovStrategy = nmeaRovStrategy;
        }

        #endregion
    }
}
