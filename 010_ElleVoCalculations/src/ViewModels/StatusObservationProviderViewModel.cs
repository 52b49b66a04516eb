/*
 * Abstract base for the status panel of one observation provider. It keeps a status view model for
 * each source of the provider and two time-series charts. Each source that has Plot set
 * contributes its first series to the primary chart and its second series to the secondary chart.
 * Toggling a source's Plot adds or removes those series. A SourcesChanged event from the provider
 * tears down and rebuilds the whole source list and both charts. The real-time update copies the
 * provider's status into ProviderStatus, which also sets the pass or error symbol.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using ElleVo.Calculations.Models;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    public abstract class StatusObservationProviderViewModel<T> : RealTimeUIViewModelBase where T : Observation
    {
        private readonly Image goodSymbol = StatusImages.CreateGoodImage();
        private readonly Image badSymbol = StatusImages.CreateBadImage();

        private bool showLegend;
        
        private object statusSymbol;
        private ProviderStatus providerStatus;

        /// <summary>
        /// Rejects a null provider. The sources are added at once, but each source view model
        /// starts separately in AddSources.
        /// </summary>
        protected StatusObservationProviderViewModel(ObservationProvider<T> observationProvider)
        {
            if (observationProvider == null)
            {
                throw new ArgumentNullException();
            }

            showLegend = true;
            ObservationSources = new ObservableCollection<StatusObservationSourceViewModel<T>>();

            ObservationProvider = observationProvider;
            // AutoColor is set on both charts so the series added from the sources get colors
            // without the caller choosing them.
            MultiSeriesViewModel = new MultiSeriesViewModel {AutoColor = true};
            MultiSeriesViewModel2 = new MultiSeriesViewModel {AutoColor = true};
            observationProvider.SourcesChanged += OnSourcesChanged;

            AddSources();
        }

        public ObservationProvider<T> ObservationProvider { get; }

        public bool ShowLegend
        {
            get { return showLegend; }
            set
            {
                showLegend = value;
                RaisePropertyChanged(nameof(ShowLegend));
            }
        }

        public object StatusSymbol
        {
            get { return statusSymbol; }
            set
            {
                statusSymbol = value;
                RaisePropertyChanged(nameof(StatusSymbol));
            }
        }
        /// <summary>
        /// Source Status for the Observation Provider
        /// </summary>
        public ObservableCollection<StatusObservationSourceViewModel<T>> ObservationSources
        {
            get;
        }

        /// <summary>
        /// Every assignment recomputes the symbol and raises change notification, even when the
        /// value is unchanged.
        /// </summary>
        public ProviderStatus ProviderStatus
        {
            get { return providerStatus; }
            set
            {

                providerStatus = value;
                StatusSymbol = providerStatus.HasFlag(ProviderStatus.GoodData) ? goodSymbol : badSymbol;
                RaisePropertyChanged(nameof(ProviderStatus));
            }
        }

        /// <summary>
        /// ViewModel for Time series Plot of Primary observation
        /// </summary>
        public MultiSeriesViewModel MultiSeriesViewModel
        {
            get;
        }

        /// <summary>
        /// ViewModel for Time series Plot of secondary observation
        /// </summary>
        public MultiSeriesViewModel MultiSeriesViewModel2
        {
            get;
        }

        #region Private
        /// <summary>
        /// Each source view model is subscribed, started and listed before its plotting is
        /// considered. Example: a Plot source with one series adds it only to the primary chart; a
        /// source with Plot off or null TimeSeries adds nothing to either chart.
        /// </summary>
        protected void AddSources()
        {
            foreach (var s in ObservationProvider.SourceItems)
            {
                var sourceVM = StatusObservationSourceViewModelFactory<T>.Create(s);
                sourceVM.PropertyChanged += OnSourcePropertyChanged;
                sourceVM.Start();
                ObservationSources.Add(sourceVM);

                if (!sourceVM.Plot)
                {
                    continue;
                }

                var timeSeriesList = sourceVM.TimeSeries;

                if (timeSeriesList == null)
                {
                    continue;
                }

                if (timeSeriesList.Count > 0)
                {
                    MultiSeriesViewModel.AddSeries(timeSeriesList[0]);
                }

                if (timeSeriesList.Count > 1)
                {
                    MultiSeriesViewModel2.AddSeries(timeSeriesList[1]);
                }
            }
        }

        /// <summary>
        /// Reacts only to the Plot property and mirrors AddSources. Turning Plot on adds series 0
        /// and 1 where they exist, and turning it off removes them.
        /// </summary>
        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Plot")
            {
                var sourceVM = sender as StatusObservationSourceViewModel<T>;
                var timeSeriesList = sourceVM?.TimeSeries;

                if (timeSeriesList == null)
                {
                    return;
                }

                if (sourceVM.Plot)
                {
                    if (timeSeriesList.Count > 0)
                    {
                        MultiSeriesViewModel.AddSeries(timeSeriesList[0]);
                    }

                    if (timeSeriesList.Count > 1)
                    {
                        MultiSeriesViewModel2.AddSeries(timeSeriesList[1]);
                    }
                }
                else
                {
                    if (timeSeriesList.Count > 0)
                    {
                        MultiSeriesViewModel.RemoveSeries(timeSeriesList[0]);
                    }

                    if (timeSeriesList.Count > 1)
                    {
                        MultiSeriesViewModel2.RemoveSeries(timeSeriesList[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes and disposes every source view model before emptying the list and both
        /// charts, so no handler from a discarded source stays attached.
        /// </summary>
        protected virtual void ClearSources()
        {
            foreach (var osVm in ObservationSources)
            {
                osVm.PropertyChanged -= OnSourcePropertyChanged;
                osVm.Dispose();
            }
            ObservationSources.Clear();
            MultiSeriesViewModel.ClearSeries();
            MultiSeriesViewModel2.ClearSeries();
        }

        protected virtual void OnSourcesChanged(object sender, EventArgs e)
        {
            ResetSources();
        }

        private void ResetSources()
        {
            ClearSources();
            AddSources();
        }

        /// <summary>
        /// Pulls the provider's current status on each real-time update rather than waiting for an
        /// event.
        /// </summary>
        protected override void UpdateData()
        {
            ProviderStatus = ObservationProvider.ProviderStatus;
        }
        #endregion Private 

        #region Overrides
        /// <summary>
        /// Detaches from SourcesChanged first, so no rebuild can run while the sources are being
        /// cleared.
        /// </summary>
        protected override void OnDispose()
        {
            ObservationProvider.SourcesChanged -= OnSourcesChanged;
            ClearSources();
            base.OnDispose();
        }
        #endregion Overrides
    }
}
