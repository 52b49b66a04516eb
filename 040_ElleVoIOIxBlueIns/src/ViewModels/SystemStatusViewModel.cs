/*
 * Holds the top-level device status for a view: two port lights, a sensor status child view model,
 * an algorithm warnings child view model and a command that opens the configuration dialog.
 * Update() refreshes the lights from InsDevice, and Update(alg, sensor) feeds both children.
 * InsDevice must be assigned before either Update is called. The static brushes are shared colours
 * that PortStatusViewModel also reads.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.IxBlueIns.DataSentences;
using Caliburn.Micro;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class SystemStatusViewModel : BindableObject
    {
        /// <summary>
        /// Shared static brushes used across these view models; reassigning one changes the colour
        /// for every later assignment that reads it.
        /// </summary>
        public static Brush Gray = Brushes.Gray;
        public static Brush Green = Brushes.LightGreen;
        public static Brush Yellow = Brushes.Yellow;
        public static Brush Red = Brushes.Red;
        public static TimeSpan WarningInterval = TimeSpan.FromSeconds(10);
        public static TimeSpan ErrorInterval = TimeSpan.FromSeconds(20);

        Brush primaryPortLed;
        Brush sensorPortLed;
        RelayCommand configureCommand;

        public SystemStatusViewModel()
        {
            PrimaryPortLed = Red;
            SensorPortLed = Red;
            SensorStatusVm = new AllSensorStatusViewModel();
            AlgoStatusVm = new AlgorithmWarningsViewModel();
        }

        public IxBlueIns InsDevice { get; set; }

        /// <summary>
        /// Raises a notification only when the brush actually changes, unlike the setters in
        /// PortStatusViewModel.
        /// </summary>
        public Brush PrimaryPortLed
        {
            get => this.primaryPortLed;
            set
            {
                if (!Equals(this.primaryPortLed, value))
                {
                    this.primaryPortLed = value;
                    this.NotifyOfPropertyChange(nameof(PrimaryPortLed));
                }
            }
        }

        public Brush SensorPortLed
        {
            get => this.sensorPortLed;
            set
            {
                if (!Equals(this.sensorPortLed, value))
                {
                    this.sensorPortLed = value;
                    this.NotifyOfPropertyChange(nameof(SensorPortLed));
                }
            }
        }

        public AllSensorStatusViewModel SensorStatusVm { get; private set; }
        public AlgorithmWarningsViewModel AlgoStatusVm { get; private set; }

        /// <summary>
        /// The sensor light follows IsIxSeaAuvPortOk. If the control port is down, the primary
        /// light turns Red and Update(null, null) clears both child view models.
        /// </summary>
        public void Update()
        {
            this.SensorPortLed = InsDevice.IsIxSeaAuvPortOk() ? SystemStatusViewModel.Green : SystemStatusViewModel.Red;

            if (!InsDevice.IsControlPortOk())
            {
                this.PrimaryPortLed = SystemStatusViewModel.Red;
                Update(null, null);
                return;
            }

            this.PrimaryPortLed = SystemStatusViewModel.Green;
        }

        public void Update(AlgorithmStatusDataSentence algSentence, SensorStatusDataSentence sensor)
        {
            // A down control port or either missing sentence clears both children instead of
            // applying partial data.
            if (!this.InsDevice.IsControlPortOk()
            || algSentence == null || sensor == null)
            {
                this.AlgoStatusVm.Update(null, null);
                this.SensorStatusVm.Update(null, null);
                return;
            }

            // SensorStatusVm is updated first so that HasAnyError reflects this sentence pair, and
            // a null HasAnyError gives no verdict and is skipped. The text is appended after
            // AlgoStatusVm.Update, so it is added to whatever message that call left.
            this.SensorStatusVm.Update(algSentence, sensor);
            this.AlgoStatusVm.Update(algSentence, sensor);
            if (this.SensorStatusVm.HasAnyError.HasValue)
            {
                if (this.SensorStatusVm.HasAnyError.Value)
                {
                    this.AlgoStatusVm.HasAnyError = true;
                    this.AlgoStatusVm.StatusMessage += "Sensor Errors";
                }
            }
        }

        public ICommand ConfigureCommand
        {
            get
            {
                // The command is created on first read and reused afterwards, with CanConfigure
                // deciding whether it can run.
                return this.configureCommand ?? (this.configureCommand = new RelayCommand(param => { Configure(); },
                    param => { return CanConfigure(); }));
            }
        }

        void Configure()
        {
            if (InsDevice == null)
            {
                return;
            }

            DialogHelper.ShowDialog(new ConfigureIxBlueInsViewModel(this.InsDevice));
        }

        public bool CanConfigure()
        {
            // Configuration requires both an assigned device and a supervisor-level user.
            return InsDevice != null && Security.IsSupervisor;
        }
    }
}
