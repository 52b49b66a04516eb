/*
 * Wraps an observation source in bindable status and, for typed sources, a rolling buffer of
 * corrected observations for plotting. The non-generic base copies name, priority, use, activity
 * and validity from the source at construction and again on every StatusChanged event, then picks
 * a good or bad image from the combined validity. The generic layer adds a Plot switch that
 * listens to NewObservation only while plotting is on. Its UpdateData is empty, so subclasses set
 * their display strings first and then call it.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ElleVo.Calculations.ViewModels
{
    public abstract class StatusObservationSourceViewModel : RealTimeUIViewModelBase
    {
        /// <summary>
        /// Number of seconds of data to retain in the buffer and display in the plots.
        /// </summary>
        public static TimeSpan BufferDuration = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Each instance creates its own pair of status images, and StatusSymbol switches between
        /// these two references.
        /// </summary>
        private readonly Image goodSymbol = StatusImages.CreateGoodImage();
        private readonly Image badSymbol = StatusImages.CreateBadImage();

        private object statusSymbol;
        private int priorityIndex;
        private string name;
        private bool isUsed;
        private bool isValid;
        private bool isActive;

        /// <summary>
        /// A null source throws ArgumentNullException. State is read from the source before the
        /// StatusChanged subscription, so the first property values do not wait for a status
        /// change.
        /// </summary>
        protected StatusObservationSourceViewModel(IObservationSource observationSource)
        {
            if (observationSource == null)
                throw new ArgumentNullException();

            ObservationSource = observationSource;

            UpdateStateFromModel();

            ObservationSource.StatusChanged += StatusChanged;
        }

        public IObservationSource ObservationSource { get; }

        /// <summary>
        /// StatusSymbol, PriorityIndex, IsValid and IsActive raise PropertyChanged on every
        /// assignment, even for an equal value, while Name and IsUsed notify only on change. Each
        /// UpdateStateFromModel call therefore always raises at least four notifications.
        /// </summary>
        public object StatusSymbol
        {
            get { return statusSymbol; }
            set 
            { 
                statusSymbol = value;
                RaisePropertyChanged(nameof(StatusSymbol));
            }
        }

        public int PriorityIndex
        {
            get { return priorityIndex; }
            protected set 
            { 
                priorityIndex = value;
                RaisePropertyChanged(nameof(PriorityIndex));
            }
        }

        public string Name
        {
            get { return name; }
            set 
            { 
                if (value != name)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        public bool IsUsed
        {
            get { return isUsed; }
            set 
            { 
                if (value  != isUsed)
                {
                    isUsed = value;
                    RaisePropertyChanged(nameof(IsUsed));
                } 
            }
        }

        public bool IsValid
        {
            get { return isValid; }
            set 
            { 
                isValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set 
            {
                isActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        private void StatusChanged(object sender, EventArgs e)
        {
            UpdateStateFromModel();
        }

        /// <summary>
        /// The source must also implement IUniqueName; otherwise the explicit cast throws
        /// InvalidCastException before any property is updated. A stale source counts as invalid
        /// even when its own IsValid is true: IsValid true with IsStale true gives IsValid false
        /// and the bad symbol.
        /// </summary>
        protected void UpdateStateFromModel()
        {
            var uniqueName = (IUniqueName)ObservationSource;

            Name = uniqueName.Name;
            PriorityIndex = ObservationSource.PriorityIndex;
            IsUsed = ObservationSource.IsUsed;
            IsActive = ObservationSource.IsActive;
            IsValid = ObservationSource.IsValid && !ObservationSource.IsStale;

            StatusSymbol = IsValid ? goodSymbol : badSymbol;
        }

        protected override void OnDispose()
        {
            ObservationSource.StatusChanged -= StatusChanged;

            base.OnDispose();
        }
    }

    public abstract class StatusObservationSourceViewModel<T> : StatusObservationSourceViewModel where T : Observation
    {
        private readonly Models.IObservationSource<T> observationSourceT;
        private bool plot;
        private string age;

        protected StatusObservationSourceViewModel(Models.IObservationSource<T> observationSource)
            : base(observationSource)
        {
            observationSourceT = observationSource;
            // The static BufferDuration is read once here, so changing it affects only view models
            // built afterwards.
            ObservationBuffer = new ObservableObservationBuffer<T>(TimeSpan.FromSeconds(1)) { BufferDuration = BufferDuration };

            age = "--";
        }

        public IObservableObservationBuffer<T> ObservationBuffer { get; }

        public bool Plot
        {
            get { return plot; }
            set
            {
                // Returning on an equal value keeps the NewObservation handler from being attached
                // twice.
                if (value == plot)
                    return;

                // The new state is also stored on the source's PlotCalcView, so the model and this
                // view model hold the same value.
                plot = ObservationSource.PlotCalcView = value;

                if (plot)
                {
                    observationSourceT.NewObservation += OnNewObservation;
                }
                else
                {
                    observationSourceT.NewObservation -= OnNewObservation;
                    // Turning plotting off also empties the buffer, so switching it back on later
                    // starts from new data only.
                    ObservationBuffer.Clear();
                }

                // Subclasses react through OnPlotChanged before listeners are told that Plot
                // changed.
                OnPlotChanged();

                RaisePropertyChanged(nameof(Plot));
            }
        }

        public string Age
        {
            get { return age; }
            set
            {
                if (value == age)
                    return;

                age = value;
                RaisePropertyChanged(nameof(Age));
            }
        }

        /// <summary>
        /// Only the corrected half of each event is buffered, so the plots show corrected values.
        /// </summary>
        protected virtual void OnNewObservation(object sender, EventArgs<CorrectedObservation<T>> e)
        {
            ObservationBuffer.AddItem(e.Value.Corrected);
        }

        public IList<SeriesViewModel> TimeSeries { get; protected set; }

        protected virtual void OnPlotChanged() { }

        /// <summary>
        /// Subclass overrides end with base.UpdateData(), which lands here and does nothing.
        /// </summary>
        protected override void UpdateData()
        {
            // do nothing  when using recived values - use the plots for trouble shooting
            return;
        }

        protected override void OnDispose()
        {
            observationSourceT.NewObservation -= OnNewObservation;
            ObservationBuffer.Dispose();

            base.OnDispose();
        }


    }
}
