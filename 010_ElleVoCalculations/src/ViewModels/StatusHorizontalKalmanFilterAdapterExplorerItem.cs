/*
 * Explorer tree node for a horizontal Kalman filter calculation adapter, showing a good or bad
 * symbol for the calculation's overall health. It listens to the adapter's StatusUpdated event and
 * to those of its five input providers, routing all of them into one handler. That handler stores
 * the latest status per provider, re-reads the adapter's acceptance flags, rebuilds a combined
 * flag set and picks the symbol from it. Child nodes are added for each provider, and Dispose
 * detaches all six subscriptions.
 */
using System;
using System.Windows;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Calculations.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using ElleVo.Modules.Explorer.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.Calculations.ViewModels
{
    public class StatusHorizontalKalmanFilterAdapterExplorerItem : ExplorerItem
    {
        private HorizontalKalmanCalcStatus horizontalKalmanCalcStatus;
        private object goodSymbol;
        private object badSymbol;
        private HorizontalKalmanFilterCalculationAdapter calc;
        private ProviderStatus geo2DProviderStatus;
        private ProviderStatus velocityHorizontalProviderStatus;
        private ProviderStatus elevationProviderStatus;
        private ProviderStatus headingProviderStatus;
        private ProviderStatus pitchRollProviderStatus;
        private bool positionAccepted;
        private bool velocityAccepted;

        /// <summary>
        /// The base receives a creator that asks the calculation's factory for its status view
        /// model and starts it before returning it. It also receives a disposer that casts the
        /// object back to RealTimeUIViewModelBase and disposes it.
        /// </summary>
        public StatusHorizontalKalmanFilterAdapterExplorerItem(ICalculation calculation) : base(calculation.Name, new Func<object>(() =>
        {
            var viewModel = calculation.ViewModelFactory.CreateStatusViewModel();

            viewModel.Start();

            return viewModel;

        }), new Action<object>(o =>
        {
            (o as RealTimeUIViewModelBase).Dispose();
        }))
        {
            // The rest of the constructor reads providers through this cast field, so the
            // calculation must be a HorizontalKalmanFilterCalculationAdapter.
            this.calc = calculation as HorizontalKalmanFilterCalculationAdapter;
            this.positionAccepted = false;
            this.velocityAccepted = false;
            // Starts with no accepted positions or velocities and an Unknown combined status until
            // events arrive.
            this.horizontalKalmanCalcStatus = HorizontalKalmanCalcStatus.Unknown;
            this.DisplayName = calculation.Name;

            var image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Pass.png"));

            // Both symbols are built once here and reused, so status changes only swap
            // SymbolContent between them.
            this.goodSymbol = ImageFromImageSource(image);

            image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Error.png"));

            this.badSymbol = ImageFromImageSource(image);

            this.calc.StatusUpdated += this.ProviderStatusUpdated;

            if (calculation is HorizontalKalmanFilterCalculationAdapter)
            {
                this.Add(new StatusObservationProviderExplorerItem<ElleVo.NavViewCore.Observations.Geographic2DObservation>(this.calc.Geographic2DDataProvider));
                this.Add(new StatusObservationProviderExplorerItem<ElleVo.NavViewCore.Observations.VelocityHorizontalObservation>(this.calc.VelocityHorizontalDataProvider));
                this.Add(new StatusObservationProviderExplorerItem<ElleVo.NavViewCore.Observations.ElevationObservation>(this.calc.ElevationDataProvider));
                this.Add(new StatusObservationProviderExplorerItem<ElleVo.NavViewCore.Observations.HeadingObservation>(this.calc.HeadingDataProvider));
                this.Add(new StatusObservationProviderExplorerItem<ElleVo.NavViewCore.Observations.PitchRollObservation>(this.calc.PitchRollDataProvider));
            }

            // Each provider's status events go to the same handler, which tells them apart by the
            // sender's type.
            this.calc.Geographic2DDataProvider.StatusUpdated += this.ProviderStatusUpdated;
            this.calc.ElevationDataProvider.StatusUpdated += this.ProviderStatusUpdated;
            this.calc.HeadingDataProvider.StatusUpdated += this.ProviderStatusUpdated;
            this.calc.PitchRollDataProvider.StatusUpdated += this.ProviderStatusUpdated;
            this.calc.VelocityHorizontalDataProvider.StatusUpdated += this.ProviderStatusUpdated;

            // Sets the symbol from the initial status so the node shows one before any event
            // arrives.
            UpdateStatusIndicator();
        }

        public ICalculation Calculation { get => this.calc; }

        private void OnStatsUpdated(object sender, EventArgs e)
        {
            this.positionAccepted = (this.calc.LatitudeStatus.GetValueOrDefault() && this.calc.LongitudeStatus.GetValueOrDefault());
            this.velocityAccepted = (this.calc.VelocityXStatus.GetValueOrDefault() && this.calc.VelocityYStatus.GetValueOrDefault());
        }

        private void ProviderStatusUpdated(object sender, EventArgs<ProviderStatus> e)
        {
            // An event from the adapter itself refreshes the acceptance flags. A position counts
            // as accepted only when both latitude and longitude status are true, and a velocity
            // only when both X and Y are; a null status counts as false.
            if (sender is HorizontalKalmanFilterCalculationAdapter)
            {
                this.positionAccepted = (this.calc.LatitudeStatus.GetValueOrDefault() && this.calc.LongitudeStatus.GetValueOrDefault());
                this.velocityAccepted = (this.calc.VelocityXStatus.GetValueOrDefault() && this.calc.VelocityYStatus.GetValueOrDefault());
            }
            else if (sender is ObservationProvider<Geographic2DObservation>)
                this.geo2DProviderStatus = e.Value;
            else if (sender is ObservationProvider<VelocityHorizontalObservation>)
                this.velocityHorizontalProviderStatus = e.Value;
            else if (sender is ObservationProvider<ElevationObservation>)
                this.elevationProviderStatus = e.Value;
            else if (sender is ObservationProvider<HeadingObservation>)
                this.headingProviderStatus = e.Value;
            else if (sender is ObservationProvider<PitchRollObservation>)
                this.pitchRollProviderStatus = e.Value;

            // The combined status is rebuilt from scratch on every event from the stored
            // per-provider values, so a provider that drops GoodData clears its flag. Providers
            // that have not reported yet hold the enum's default value.
            this.horizontalKalmanCalcStatus = HorizontalKalmanCalcStatus.Unknown;

            // Each provider with GoodData contributes its own flag. For example, good geographic
            // and heading data plus accepted positions yields Geographic2D | Heading |
            // AcceptedPositions.
            if (this.geo2DProviderStatus.HasFlag(ProviderStatus.GoodData))
                this.horizontalKalmanCalcStatus |= HorizontalKalmanCalcStatus.Geographic2D;
            
            if (this.velocityHorizontalProviderStatus.HasFlag(ProviderStatus.GoodData))
                this.horizontalKalmanCalcStatus |= HorizontalKalmanCalcStatus.VelocityHorizontal;

            if (this.elevationProviderStatus.HasFlag(ProviderStatus.GoodData))
                this.horizontalKalmanCalcStatus |= HorizontalKalmanCalcStatus.Elevation;

            if (this.headingProviderStatus.HasFlag(ProviderStatus.GoodData))
                this.horizontalKalmanCalcStatus |= HorizontalKalmanCalcStatus.Heading;

            if (this.pitchRollProviderStatus.HasFlag(ProviderStatus.GoodData))
                this.horizontalKalmanCalcStatus |= HorizontalKalmanCalcStatus.PitchRoll;

            if (this.positionAccepted)
                this.horizontalKalmanCalcStatus |= HorizontalKalmanCalcStatus.AcceptedPositions;

            if (this.velocityAccepted)
                this.horizontalKalmanCalcStatus |= HorizontalKalmanCalcStatus.AcceptedVelocities;
            
            UpdateStatusIndicator();
        }

        private void UpdateStatusIndicator()
        {
            // HasFlag needs every bit of AllStatusGood to be set; if any input or acceptance flag
            // it contains is missing, the bad symbol is shown.
            if (this.horizontalKalmanCalcStatus.HasFlag(HorizontalKalmanCalcStatus.AllStatusGood))
            {
                this.SymbolContent = this.goodSymbol;
            }
            else
            {
                this.SymbolContent = this.badSymbol;
            }
        }

        public override void Dispose()
        {
            // After the base disposes, the handler is removed from the adapter and all five
            // providers, matching the six subscriptions made in the constructor.
            base.Dispose();
            this.calc.StatusUpdated -= this.ProviderStatusUpdated;
            this.calc.Geographic2DDataProvider.StatusUpdated -= this.ProviderStatusUpdated;
            this.calc.ElevationDataProvider.StatusUpdated -= this.ProviderStatusUpdated;
            this.calc.HeadingDataProvider.StatusUpdated -= this.ProviderStatusUpdated;
            this.calc.PitchRollDataProvider.StatusUpdated -= this.ProviderStatusUpdated;
            this.calc.VelocityHorizontalDataProvider.StatusUpdated -= this.ProviderStatusUpdated;
        }
    }
}
