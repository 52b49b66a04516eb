/*
 * Edits the position and orientation reporting periods of one fusion solution and shows whether
 * its position and orientation are currently valid. The periods are held locally as nullable
 * TimeSpans. UpdateFromModel seeds them from the model's Solution, HasChanges compares them with
 * it, and SaveChanges pushes them back by blocking on the model's async update. A one-second
 * DispatcherTimer refreshes the two status images, and CleanUp unhooks and stops it.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.IO.Ixmebex.Fusion2.Models;
using System;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElleVo.IO.Ixmebex.Fusion2.ViewModels
{
    internal class SolutionViewModel : Screen
    {
        #region Private Data Members

        private readonly DispatcherTimer dispatcherTimer;
        /// <summary>
        /// These hold the edited values, not the model's; null means no period is set.
        /// </summary>
        private TimeSpan? positionPeriod;
        private TimeSpan? orientationPeriod;
        /// <summary>
        /// The status images are bound to the view and replaced on every timer tick.
        /// </summary>
        private ImageSource positionDisplayImage;
        private ImageSource orientationDisplayImage;

        #endregion

        // ----------------------------------------------------------
        #region Construction

        public SolutionViewModel( FusionSolution solution )
        {
            FusionSolution = solution;
            DisplayName = FusionSolution.Name ?? "";

            // Seeds the fields from the model before the timer starts, so HasChanges is false
            // until the user edits something.
            UpdateFromModel();


            // Create the Dispatch Timer
            dispatcherTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds( 1000 )
            };

            dispatcherTimer.Tick += DispatcherTimerTick;
            dispatcherTimer.Start();
        }

        #endregion

        //-------------------------------------------------------------
        #region Public Properties

        /// <summary>
        /// FusionSolution is the model for this solution
        /// </summary>
        public FusionSolution FusionSolution { get; }

        public string Name => FusionSolution.Name;

        public string PositionPeriod
        {
            get 
            {
                // A null period shows as an empty box.
                return positionPeriod?.ToAgeSecondsString( 3 ) ?? string.Empty;
            }

            set 
            {
                // If parsing yields null, the period is cleared and no change notification is
                // raised.
                positionPeriod = value.ParseStringToTimeSpan();
                if( positionPeriod.HasValue )
                {
                    // Clamped to the range 50 ms to 30 s. For example, 0.01 s is stored as 50 ms
                    // and 60 s as 30 s. The notification lets the box redisplay the clamped value.
                    positionPeriod = positionPeriod.Value.Clamp( TimeSpan.FromMilliseconds( 50 ), TimeSpan.FromSeconds( 30 ) );
                    NotifyOfPropertyChange( nameof( PositionPeriod ) );
                }
            }
        }

        public string OrientationPeriod
        {
            get
            {
                return orientationPeriod?.ToAgeSecondsString( 3 ) ?? string.Empty;
            }

            set
            {
                // Same parse, clear-on-null and 50 ms to 30 s clamp as PositionPeriod.
                orientationPeriod = value.ParseStringToTimeSpan();
                if( orientationPeriod.HasValue )
                {
                    orientationPeriod = orientationPeriod.Value.Clamp( TimeSpan.FromMilliseconds( 50 ), TimeSpan.FromSeconds( 30 ) );
                    NotifyOfPropertyChange( nameof( OrientationPeriod ) );
                }
            }
        }

        public ImageSource PositionDisplayImage
        {
            get => positionDisplayImage;

            set
            {
                positionDisplayImage = value;
                NotifyOfPropertyChange( nameof( PositionDisplayImage ) );
            }
        }

        public ImageSource OrientationDisplayImage
        {
            get => orientationDisplayImage;

            set
            {
                orientationDisplayImage = value;
                NotifyOfPropertyChange( nameof( OrientationDisplayImage ) );
            }
        }

        #endregion

        //-------------------------------------------------------------
        #region Public Methods

        private void UpdateFromModel()
        {
            // A model with no Solution sets both periods to null.
            positionPeriod = FusionSolution.Solution?.PositionPeriodTimeSpan;
            NotifyOfPropertyChange( nameof( PositionPeriod ) );

            orientationPeriod = FusionSolution.Solution?.OrientationPeriodTimeSpan;
            NotifyOfPropertyChange( nameof( OrientationPeriod ) );
        }


        /// <summary>
        /// Lifted nullable comparison treats null against a value as a change and two nulls as
        /// equal.
        /// </summary>
        public bool HasChanges()
        {
            // Like UpdateFromModel, a model with no Solution compares against null periods.
            if( positionPeriod != FusionSolution.Solution?.PositionPeriodTimeSpan )
            {
                return true;
            }

            if( orientationPeriod != FusionSolution.Solution?.OrientationPeriodTimeSpan )
            {
                return true;
            }

            return false;
        }


        public void SaveChanges()
        {
            try
            {
                // Blocks the calling thread until the model's async update finishes. Any exception
                // is logged and shown in a message box instead of being propagated, so callers
                // never see the failure.
                AsyncHelper.RunSync( () => FusionSolution.UpdateSolutionConfigAsync( positionPeriod, orientationPeriod ) );
            }
            catch( Exception ex )
            {
                Trace.WriteLine( ex );

                MessageBox.Show( ex.Message );
            }
        }


        public void RevertChanges()
        {
            // Reloads both periods from the model, discarding the edits.
            UpdateFromModel();
        }

        #endregion

        //-------------------------------------------------------------
        #region Private Methods
        private void DispatcherTimerTick( object sender, EventArgs e )
        {
            try
            {
                // Refresh errors are swallowed so the timer keeps ticking.
                UpdateData();
            }
            catch
            {
                // ignored
            }
        }

        private void UpdateData()
        {
            PositionDisplayImage = ToImageSource( FusionSolution.IsPositionValid() );
            OrientationDisplayImage = ToImageSource( FusionSolution.IsOrientationValid() );
        }

        /// <summary>
        /// A null validity shows no image; true shows OkImage and false shows TriggeredImage.
        /// </summary>
        private static ImageSource ToImageSource( bool? value )
        {
            if( value == null )
            {
                return null;
            }

            return value.Value ? Images.OkImage : Images.TriggeredImage;
        }


        public void CleanUp()
        {
            // The handler is removed as well as the timer stopped, so a dropped view model stops
            // refreshing.
            dispatcherTimer.Tick -= DispatcherTimerTick;
            dispatcherTimer.Stop();
        }

        #endregion

    }
}
