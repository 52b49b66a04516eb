/*
 * Stages edits to a pressure simulation's name, rate, standard deviation, auto-ascend flag and
 * start pressure in fields, and writes them to the simulation on Save. The increment and decrement
 * commands instead change the simulation's pressure immediately through ToggledPressure, and only
 * while auto-ascend is off. A property observer turns each change of the simulation's Pressure
 * into a Pressure notification for the view. lastAppliedPressure records the start pressure last
 * pushed to the simulation, which lets Save, CanSave and Revert tell a user edit from a live
 * change.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Simulation.LocalizedResources;
using ElleVo.Simulation.Models;

namespace ElleVo.Simulation.ViewModels
{
    internal class SimulatedPressureViewModel : BaseSimulationViewModel
    {
        #region Variables
        /// <summary>
        /// Watches the simulation's Pressure; the handler is unregistered in OnDispose.
        /// </summary>
        private readonly PropertyObserver<SimulatedPressure> pressureObserver;
        private double rate;
        private Pressure startPressure;
        /// <summary>
        /// Compared with StartPressure to detect an unsaved pressure edit.
        /// </summary>
        private Pressure lastAppliedPressure;
        private bool autoAscend;
        private Pressure stdDev;

        private SimulatedPressure simStrategy;

        #endregion //Variables

        public SimulatedPressureViewModel(SimulatedPressure simStrategy, SimulationsViewModel parent)
            : base(parent)
        {
            this.simStrategy = simStrategy;
            this.pressureObserver = new PropertyObserver<SimulatedPressure>(simStrategy)
                .RegisterHandler(n => n.Pressure, n => Update());

            TypeName = simStrategy.TypeName;
            Name = simStrategy.Name;
            Rate = simStrategy.Rate;
            // StartPressure and lastAppliedPressure both begin at the current pressure, so
            // pressure does not start out counted as unsaved.
            StartPressure = simStrategy.Pressure;
            lastAppliedPressure = simStrategy.Pressure;
            AutoAscend = simStrategy.AutoAscend;
            StdDev = simStrategy.StdDev;
        }

        protected override void OnDispose()
        {
            this.pressureObserver.UnregisterHandler(n => n.Pressure);
        }

        public double Rate
        {
            get
            {
                return rate;
            }
            set
            {
                this.rate = value;
                OnPropertyChanged("Rate");
            }
        }
        public Pressure StartPressure
        {
            get
            {
                return this.startPressure;
            }
            set
            {
                this.startPressure = value;
                OnPropertyChanged("StartPressure");
            }
        }

        /// <summary>
        /// With auto-ascend on, the entered value is the starting point rather than a fixed
        /// pressure.
        /// </summary>
        public string PressureLabel
        {
            get
            {
                return autoAscend ? Strings.StartPressure : Strings.Pressure;
            }
        }

        /// <summary>
        /// Write-only and used by the step commands. It sets the staged value, the simulation and
        /// lastAppliedPressure together, so a step is applied at once and never shows as an unsaved
        /// change. A value equal to the current pressure does nothing.
        /// </summary>
        public Pressure ToggledPressure
        {
            set
            {
                if (value != simStrategy.Pressure)
                {
                    this.StartPressure = value;
                    simStrategy.Pressure = value;
                    lastAppliedPressure = value;
                }
            }
        }
        public Pressure Pressure
        {
            get
            {
                return simStrategy.Pressure;
            }
        }

        public bool AutoAscend
        {
            get
            {
                return autoAscend;
            }
            // The tooltip and the label are derived from autoAscend, so they are notified along
            // with it.
            set
            {
                if (autoAscend != value)
                {
                    autoAscend = value;
                    OnPropertyChanged("AutoAscend");
                    OnPropertyChanged("AutoAscendToolTip");
                    OnPropertyChanged("PressureLabel");
                }

            }
        }

        public string AutoAscendToolTip
        {
            get
            {
                return autoAscend ? Strings.DeactivateAutoAscendToolTip : Strings.ActivateAutoAscendToolTip;
            }
        }

        public Pressure StdDev
        {
            get
            {
                return this.stdDev;
            }
            set
            {
                this.stdDev = value;
                OnPropertyChanged("StdDev");
            }
        }

        public override ISimulationStrategy BaseSimStrategy
        {
            get { return simStrategy; }
        }

        /// <summary>
        /// Uses the staged AutoAscend flag, not the simulation's, so ticking the box disables
        /// stepping before any save.
        /// </summary>
        public ICommand IncrementCommand
        {
            get
            {
                return new RelayCommand(
                    param => this.ToggledPressure = simStrategy.Pressure.Increment(),
                    param => !AutoAscend);
            }
        }
        public ICommand DecrementCommand
        {
            get
            {
                return new RelayCommand(
                    param => this.ToggledPressure = simStrategy.Pressure.Decrement(),
                    param => !AutoAscend);
            }
        }

        private void Update()
        {
            OnPropertyChanged("Pressure");
        }

        public override void Save()
        {
            // The simple settings and the auto-ascend flag are written first; the old flag is
            // captured so that switching auto-ascend off can be detected.
            simStrategy.Name = name;
            simStrategy.Rate = rate;
            simStrategy.StdDev = stdDev;

            bool oldAutoAscendValue = simStrategy.AutoAscend;
            simStrategy.AutoAscend = autoAscend;

            // An edited start pressure is applied as is. Otherwise, if auto-ascend was just
            // switched off and the pressure has drifted, the user is asked. For example, with
            // start 5 and the pressure ascended to 8, Yes sets the pressure back to 5, and No
            // makes 8 the new StartPressure.
            if (lastAppliedPressure != StartPressure)
            {
                //User changed pressure
                simStrategy.Pressure = StartPressure;
            }
            else if (!simStrategy.AutoAscend && oldAutoAscendValue)
            {
                //User just switched off autoascend
                if (simStrategy.Pressure != startPressure)
                {
                    MessageBoxResult result = MessageBox.Show(string.Format("{0} {1}",
                        Strings.ResetValueMessageBase, startPressure), Strings.ResetValueCaption,
                        MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        simStrategy.Pressure = StartPressure;
                    }
                    else
                    {
                        StartPressure = simStrategy.Pressure;
                    }
                }
            }
            // After this CanSave sees the pressure as clean, and Pressure is notified so the view
            // shows the result.
            lastAppliedPressure = StartPressure;
            OnPropertyChanged("Pressure");
          
        }
        /// <summary>
        /// Save is offered only while the panel is expanded and at least one staged value differs
        /// from the simulation or from the last applied pressure.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                return (this.IsExpanded) && (
                    name != simStrategy.Name || 
                    this.startPressure != lastAppliedPressure ||
                    this.rate != simStrategy.Rate ||
                    this.stdDev != simStrategy.StdDev ||
                    this.autoAscend != simStrategy.AutoAscend);
            }
        }
        /// <summary>
        /// StartPressure is restored from lastAppliedPressure rather than the live pressure, which
        /// may have moved under auto-ascend.
        /// </summary>
        public override void Revert()
        {
            base.Revert();
            Name = this.simStrategy.Name;
            Rate = this.simStrategy.Rate;
            StdDev = this.simStrategy.StdDev;
            StartPressure = this.lastAppliedPressure;
            AutoAscend = this.simStrategy.AutoAscend;
        }
    }
}
