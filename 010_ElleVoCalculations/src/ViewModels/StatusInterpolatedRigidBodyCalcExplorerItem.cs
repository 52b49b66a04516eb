/*
 * Builds the explorer tree node for an interpolated rigid-body calculation, with one child node
 * for each of its five input observation providers. The constructor adds the child nodes and
 * subscribes to each provider's StatusUpdated event. Each status event updates that provider's
 * stored status. The combined flag value is then rebuilt from scratch, and the node's pass or
 * error symbol is switched to match. Dispose must run to detach the five handlers, because the
 * providers outlive this node. The node's detail view is a status view model that the
 * calculation's ViewModelFactory creates and starts on demand, and that is disposed when released.
 */
using System;
using System.Windows.Controls;
using ElleVo.Common.Events;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// Build an ExplorerItem for InterpolatedRigidBodyCalculation status node
    /// </summary>
    public class StatusInterpolatedRigidBodyCalcExplorerItem : ExplorerItem
    {
        /// <summary>
        /// Each instance keeps its own pair of Image objects built from the shared icon sources.
        /// </summary>
        private readonly Image goodSymbol = StatusImages.CreateGoodImage();
        private readonly Image badSymbol = StatusImages.CreateBadImage();

        /// <summary>
        /// Starts as Unknown, so the node shows the error symbol until the providers report.
        /// </summary>
        private InterpolatedBodyCalcStatus interpolatedBodyStateCalcStatus;
        /// <summary>
        /// Each provider status keeps the enum's default value until that provider raises its first
        /// StatusUpdated event.
        /// </summary>
        private ProviderStatus geo2DProviderStatus;
        private ProviderStatus velocityHorizontalProviderStatus;
        private ProviderStatus elevationProviderStatus;
        private ProviderStatus headingProviderStatus;
        private ProviderStatus pitchRollProviderStatus;


        /// <summary>
        /// The base class gets the display name, a factory that creates and starts the detail view
        /// model, and a release callback that disposes the view model if it is IDisposable.
        /// </summary>
        public StatusInterpolatedRigidBodyCalcExplorerItem(InterpolatedRigidBodyCalc calculation) : 
            base(calculation.Name, () =>
            {
                var viewModel = calculation.ViewModelFactory.CreateStatusViewModel();
                viewModel.Start();
                return viewModel;
            }, o =>
            {
                (o as IDisposable)?.Dispose();

            })
        {
            if(calculation == null)
            {
                throw new ArgumentNullException();
            }

            Calculation = calculation;
            interpolatedBodyStateCalcStatus = InterpolatedBodyCalcStatus.Unknown;
            DisplayName = calculation.Name;

            // Add status items
            Add(new StatusObservationProviderExplorerItem<Geographic2DObservation>(Calculation.Geographic2DDataProvider) { Priority = 0});
            // Priority fixes the order of the children: geographic position 0, horizontal velocity
            // 1, elevation 2, heading 3, pitch/roll 4.
            Add(new StatusObservationProviderExplorerItem<VelocityHorizontalObservation>(Calculation.VelocityHorizontalDataProvider) { Priority = 1});
            Add(new StatusObservationProviderExplorerItem<ElevationObservation>(Calculation.ElevationDataProvider) { Priority = 2});
            Add(new StatusObservationProviderExplorerItem<HeadingObservation>(Calculation.HeadingDataProvider) { Priority = 3});
            Add(new StatusObservationProviderExplorerItem<PitchRollObservation>(Calculation.PitchRollDataProvider) { Priority = 4});

            // All five providers share one handler, which tells them apart by the runtime type of
            // the sender.
            Calculation.Geographic2DDataProvider.StatusUpdated += ProviderStatusUpdated;
            Calculation.VelocityHorizontalDataProvider.StatusUpdated += ProviderStatusUpdated;
            Calculation.ElevationDataProvider.StatusUpdated += ProviderStatusUpdated;
            Calculation.HeadingDataProvider.StatusUpdated += ProviderStatusUpdated;
            Calculation.PitchRollDataProvider.StatusUpdated += ProviderStatusUpdated;

            // Sets the initial symbol from the Unknown status before any provider event arrives.
            UpdateStatusIndicator();
        }

        /// <summary>
        /// Stores the new status of whichever provider raised the event. A sender that matches none
        /// of the five types changes no stored status but still triggers a recompute.
        /// </summary>
        private void ProviderStatusUpdated(object sender, EventArgs<ProviderStatus> e)
        {
            if(sender is ObservationProvider<Geographic2DObservation>)
            {
                geo2DProviderStatus = e.Value;
            }
            else if(sender is ObservationProvider<VelocityHorizontalObservation>)
            {
                velocityHorizontalProviderStatus = e.Value;
            }
            else if(sender is ObservationProvider<ElevationObservation>)
            {
                elevationProviderStatus = e.Value;
            }
            else if(sender is ObservationProvider<HeadingObservation>)
            {
                headingProviderStatus = e.Value;
            }
            else if(sender is ObservationProvider<PitchRollObservation>)
            {
                pitchRollProviderStatus = e.Value;
            }

            // Rebuilt from Unknown on every event, so a provider that loses GoodData clears its
            // bit instead of leaving a stale one.
            interpolatedBodyStateCalcStatus = InterpolatedBodyCalcStatus.Unknown;
            if(geo2DProviderStatus.HasFlag(ProviderStatus.GoodData))
            {
                interpolatedBodyStateCalcStatus |= InterpolatedBodyCalcStatus.Geographic2D;
            }

            // When the calculation does not use observed velocity, this bit is set whatever the
            // velocity provider reports. Example: UseObservedVelocity false and velocity status
            // without GoodData still sets VelocityHorizontal.
            if(!Calculation.UseObservedVelocity || velocityHorizontalProviderStatus.HasFlag(ProviderStatus.GoodData))
            {
                interpolatedBodyStateCalcStatus |= InterpolatedBodyCalcStatus.VelocityHorizontal;
            }

            if(elevationProviderStatus.HasFlag(ProviderStatus.GoodData))
            {
                interpolatedBodyStateCalcStatus |= InterpolatedBodyCalcStatus.Elevation;
            }

            if(headingProviderStatus.HasFlag(ProviderStatus.GoodData))
            {
                interpolatedBodyStateCalcStatus |= InterpolatedBodyCalcStatus.Heading;
            }

            if(pitchRollProviderStatus.HasFlag(ProviderStatus.GoodData))
            {
                interpolatedBodyStateCalcStatus |= InterpolatedBodyCalcStatus.PitchRoll;
            }

            UpdateStatusIndicator();
        }

        private void UpdateStatusIndicator()
        {
            // HasFlag needs every bit of AllPositionStatusGood to be set, so one missing input bit
            // selects the error symbol.
            SymbolContent = interpolatedBodyStateCalcStatus.HasFlag(InterpolatedBodyCalcStatus.AllPositionStatusGood) ? goodSymbol : badSymbol;
        }

        /// <summary>
        /// Detaches the handlers that the constructor attached, then lets the base class finish
        /// disposing.
        /// </summary>
        public override void Dispose()
        {
            Calculation.Geographic2DDataProvider.StatusUpdated -= ProviderStatusUpdated;
            Calculation.VelocityHorizontalDataProvider.StatusUpdated -= ProviderStatusUpdated;
            Calculation.ElevationDataProvider.StatusUpdated -= ProviderStatusUpdated;
            Calculation.HeadingDataProvider.StatusUpdated -= ProviderStatusUpdated;
            Calculation.PitchRollDataProvider.StatusUpdated -= ProviderStatusUpdated;

            base.Dispose();
        }

        public InterpolatedRigidBodyCalc Calculation
        {
            get;
        }
    }
}
