/*
 * Edits a horizontal velocity simulation. Total velocity is live: the property and the increase
 * and decrease commands read and write the model directly. Name, peak deviations and misalignment
 * are buffered, reloaded by the SimulatedVelocityHorizontal setter, and written back in Save. A
 * PropertyObserver watches the model's TotalVelocity and calls Update, which refreshes the display
 * only while the panel is collapsed.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Simulation.ViewModels
{
    public class SimulatedVelocityHorizontalViewModel : BaseSimulationViewModel
    {
        /// <summary>
        /// Calls Update whenever the model's TotalVelocity changes; the handler is unregistered in
        /// OnDispose.
        /// </summary>
        private readonly PropertyObserver<SimulatedVelocityHorizontal> velocityObserver;
        private SimulatedVelocityHorizontal simStrategy;

        public SimulatedVelocityHorizontalViewModel(SimulatedVelocityHorizontal simulatedVelocityHorizontal, SimulationsViewModel parent)
            : base(parent)
        {
            // Must run before the observer is built, because the observer is attached to
            // simStrategy, which this setter assigns.
            this.SimulatedVelocityHorizontal = simulatedVelocityHorizontal;

            velocityObserver = new PropertyObserver<SimulatedVelocityHorizontal>(simStrategy)
                .RegisterHandler(n => n.TotalVelocity, n => this.Update());

            TypeName = SimulatedVelocityHorizontal.TypeName;
        }
     
        protected override void OnDispose()
        {
            velocityObserver.UnregisterHandler(n => n.TotalVelocity);
        }

        public override ISimulationStrategy BaseSimStrategy
        {
            get
            {
                return SimulatedVelocityHorizontal;
            }
        }

        /// <summary>
        /// Assigns the model and reloads every buffered value from it. Because TotalVelocity has no
        /// buffer, that line writes a new Speed built from the model's value back into the model.
        /// </summary>
        public SimulatedVelocityHorizontal SimulatedVelocityHorizontal
        {
            get => simStrategy;
            protected set
            {
                simStrategy = value;
                Name = simStrategy.Name;
                TotalVelocity = new Speed(simStrategy.TotalVelocity);                
                PeakDeviationOfVelocity = new Speed(simStrategy.PeakDeviationOfVelocity);
                PeakDeviationOfBearing = new Angle(simStrategy.PeakDeviationOfAlignment);
                Misalignment = new Angle(simStrategy.Misalignment);
            }
        }

        /// <summary>
        /// The TotalVelocity property bypasses this field, which only receives a snapshot in Save.
        /// </summary>
        private Speed totalVelocity;        
        public Speed TotalVelocity
        {
            get => simStrategy.TotalVelocity;
            set { simStrategy.TotalVelocity = value; }
        }

        private Speed peakDeviationOfVelocity;
        public Speed PeakDeviationOfVelocity
        {
            get => peakDeviationOfVelocity;
            set
            {
                if (value != peakDeviationOfVelocity)
                {
                    peakDeviationOfVelocity = value;
                    RaisePropertyChanged(nameof(PeakDeviationOfVelocity));
                }
            }
        }

        /// <summary>
        /// Compares the incoming value before normalizing, then stores the result of
        /// NormalizePositive.
        /// </summary>
        private Angle peakDeviationOfBearing;
        public Angle PeakDeviationOfBearing
        {
            get => peakDeviationOfBearing;
            set
            {
                if (value != peakDeviationOfBearing)
                {
                    peakDeviationOfBearing = value.NormalizePositive();
                    RaisePropertyChanged(nameof(PeakDeviationOfBearing));
                }
            }
        }

        private Angle misalignment;
        public Angle Misalignment
        {
            get => misalignment;
            set
            {
                misalignment = value;
                RaisePropertyChanged(nameof(Misalignment));
            }
        }

        /// <summary>
        /// Both commands step the model's total velocity by Speed.Increment or Speed.Decrement and
        /// raise TotalVelocity so the bound value refreshes.
        /// </summary>
        public ICommand IncreaseTotalVelocityCommand =>
            new RelayCommand(param => { simStrategy.TotalVelocity = simStrategy.TotalVelocity.Increment(); RaisePropertyChanged(nameof(TotalVelocity)); });

        public ICommand DecreaseTotalVelocityCommand =>
            new RelayCommand(param => { simStrategy.TotalVelocity = simStrategy.TotalVelocity.Decrement(); RaisePropertyChanged(nameof(TotalVelocity)); });

        /// <summary>
        /// Called from the observer; it only raises a change while IsExpanded is false.
        /// </summary>
        public void Update()
        {
            if (!IsExpanded)
            {
                RaisePropertyChanged(nameof(TotalVelocity));
            }
        }

        /// <summary>
        /// TotalVelocity is not written here because it is already live on the model. The other
        /// buffered values are stored as newly constructed Angle and Speed objects.
        /// </summary>
        public override void Save()
        {
            simStrategy.Name = Name;
            totalVelocity = simStrategy.TotalVelocity;
            simStrategy.PeakDeviationOfAlignment = new Angle(PeakDeviationOfBearing);
            simStrategy.PeakDeviationOfVelocity = new Speed(PeakDeviationOfVelocity);
            simStrategy.Misalignment = new Angle(Misalignment);
            RaisePropertyChanged(nameof(TotalVelocity));
        }

        /// <summary>
        /// Always false while the panel is collapsed, even if buffered values differ. Total
        /// velocity is not compared, since it has no buffer.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                return IsExpanded
                    && ( name != simStrategy.Name
                    || PeakDeviationOfBearing != simStrategy.PeakDeviationOfAlignment
                    || PeakDeviationOfVelocity != simStrategy.PeakDeviationOfVelocity 
                    || Misalignment != simStrategy.Misalignment);
            }
        }

        /// <summary>
        /// Reassigns the same model so its setter reloads every buffered value.
        /// </summary>
        public override void Revert()
        {
            this.SimulatedVelocityHorizontal = simStrategy;
        }

    }
}
