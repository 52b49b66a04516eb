/*
 * Buffers edits to a SimulatedLookupPipelay: the SimulatedLookupPipelay setter copies the model's
 * name, file path, stage type, speed, offline distances and period, standard deviation and start
 * station into private fields through notifying properties. Edits stay in those fields until Save
 * writes them onto the same model instance. CanSave compares each one with the model, and Revert
 * reassigns the held model to reload them. CurrentStation is the exception: it reads the model
 * directly and is never buffered or saved.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;

namespace ElleVo.Simulation.ViewModels
{
    /// <summary>
    /// Edits a SimulatedLookupPipelay; the values are buffered until Save.
    /// </summary>
    class SimulatedLookupPipelayViewModel : BaseSimulationViewModel
    {
        /// <summary>
        /// The model under edit; Save writes the buffered fields onto it.
        /// </summary>
        private SimulatedLookupPipelay simStrategy;
        private string filePath;
        private StageType stageType;
        private Speed speed;
        private Length offlineDistance;
        private Length peakOfflineDistance;
        private TimeSpan offlinePeriod;
        private Length stdDev;
        private Length startStation;

        public SimulatedLookupPipelayViewModel(SimulatedLookupPipelay simulatedLookupPipelay, SimulationsViewModel parent)
            : base(parent)
        {
            // Going through the property loads every buffered field and raises each change
            // notification.
            SimulatedLookupPipelay = simulatedLookupPipelay;
            TypeName = SimulatedLookupPipelay.TypeName;
        }

        public override ISimulationStrategy BaseSimStrategy => simStrategy;

        public SimulatedLookupPipelay SimulatedLookupPipelay
        {
            get { return simStrategy; }
            protected set
            {
                simStrategy = value;
                Name = simStrategy.Name;
                FilePath = simStrategy.FilePath;
                StageType = simStrategy.StageType;
                Speed = simStrategy.Speed;
                OfflineDistance = simStrategy.OfflineDistance;
                PeakOfflineDistance = simStrategy.PeakOfflineDistance;
                OfflinePeriod = simStrategy.OfflinePeriod;
                StdDev = simStrategy.StdDev;
                StartStation = simStrategy.StartStation;
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                // The path is stored exactly as given, with no check for null or empty, and
                // CanSave compares it with the model's path by string value.
                filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        public StageType StageType
        {
            get { return stageType; }
            set
            {
                stageType = value;
                OnPropertyChanged(nameof(StageType));
            }
        }

        public Speed Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                OnPropertyChanged(nameof(Speed));
            }
        }

        public Length OfflineDistance
        {
            get { return offlineDistance; }
            set
            {
                offlineDistance = value;
                OnPropertyChanged(nameof(OfflineDistance));
            }
        }

        public Length PeakOfflineDistance
        {
            get { return peakOfflineDistance; }
            set
            {
                peakOfflineDistance = value;
                OnPropertyChanged(nameof(PeakOfflineDistance));
            }
        }

        public TimeSpan OfflinePeriod
        {
            get { return offlinePeriod; }
            set
            {
                offlinePeriod = value;
                OnPropertyChanged(nameof(OfflinePeriod));
            }
        }

        public Length StdDev
        {
            get { return stdDev; }
            set
            {
                stdDev = value;
                OnPropertyChanged(nameof(StdDev));
            }
        }

        public Length StartStation
        {
            get { return startStation; }
            set
            {
                startStation = value;
                OnPropertyChanged(nameof(StartStation));
            }
        }

        /// <summary>
        /// Read straight from the model on each get; nothing in this class raises a change
        /// notification for it, so a bound view shows a new value only when it reads the property
        /// again.
        /// </summary>
        public Length CurrentStation => simStrategy.CurrentStation;

        public override void Save()
        {
            // Writes onto the held model instance; StartStation is saved, but CurrentStation is
            // not touched.
            simStrategy.Name = Name;
            simStrategy.FilePath = filePath;
            simStrategy.StageType = stageType;
            simStrategy.Speed = speed;
            simStrategy.OfflineDistance = offlineDistance;
            simStrategy.PeakOfflineDistance = peakOfflineDistance;
            simStrategy.OfflinePeriod = offlinePeriod;
            simStrategy.StdDev = stdDev;
            simStrategy.StartStation = startStation;
        }

        /// <summary>
        /// String inequality compares contents, so retyping the same path does not enable saving.
        /// Likewise, changing StageType and then restoring it leaves this false if nothing else
        /// differs.
        /// </summary>
        public override bool CanSave => name != simStrategy.Name
            || filePath != simStrategy.FilePath
            || stageType != simStrategy.StageType
            || speed != simStrategy.Speed
            || offlineDistance != simStrategy.OfflineDistance
            || peakOfflineDistance != simStrategy.PeakOfflineDistance
            || offlinePeriod != simStrategy.OfflinePeriod
            || stdDev != simStrategy.StdDev
            || startStation != simStrategy.StartStation;

        public override void Revert()
        {
            // Reassigns the held model to itself so every buffered field, the name included, is
            // reloaded and unsaved edits are dropped.
            SimulatedLookupPipelay = simStrategy;
        }
    }
}
