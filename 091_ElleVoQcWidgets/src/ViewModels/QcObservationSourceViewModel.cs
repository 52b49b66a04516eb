/*
 * Provides the two base layers for QC source view models. The non-generic class holds the source,
 * a change-notifying display name and the 30-second default buffer length. The generic class adds
 * typed event wiring: Initialize subscribes to the source's ConfigChanged and NewObservation
 * events and Cleanup removes both, so Initialize is called once after construction and Cleanup
 * when the view model is discarded.
 */
using System;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels
{
    internal abstract class QcObservationSourceViewModel : BindableObject
    {
        private string displayName;

        public static readonly TimeSpan DefaultBufferDuration = TimeSpan.FromSeconds(30);

        protected QcObservationSourceViewModel(IQcObservationSource observationSource)
        {
            // A null source throws ArgumentNullException at construction, so ObservationSource is
            // never null afterwards.
            if (observationSource == null)
                throw new ArgumentNullException();
            this.ObservationSource = observationSource;
        }

        public IQcObservationSource ObservationSource { get; }
        
        public string DisplayName { get => displayName;
            set
            {
                if (value == displayName)
                    return;
                displayName = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }

        protected void UpdateStateFromModel()
        {
            DisplayName = ObservationSource.DisplayName;
        }

        public abstract void Update();

        public abstract void Cleanup();
    }

    internal abstract class QcObservationSourceViewModel<T> : QcObservationSourceViewModel where T : Observation
    {
        protected QcObservationSourceViewModel(QcObservationSource<T> observationSource) : base(observationSource)
        {
        }

        /// <summary>
        /// The constructor only accepts a QcObservationSource&lt;T&gt;, so this cast returns the
        /// same typed source that was passed in.
        /// </summary>
        private QcObservationSource<T> QcObservationSourceT => ObservationSource as QcObservationSource<T>;

        protected virtual void OnConfigChanged(object sender, EventArgs e)
        {
        }

        protected virtual void OnNewObservation(object sender, EventArgs<T> e)
        {
        }

        public virtual void Initialize()
        {
            QcObservationSourceT.ConfigChanged += OnConfigChanged;
            QcObservationSourceT.NewObservation += OnNewObservation;
        }

        public override void Cleanup()
        {
            QcObservationSourceT.ConfigChanged -= OnConfigChanged;
            QcObservationSourceT.NewObservation -= OnNewObservation;
        }
    }
}
