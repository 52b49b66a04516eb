/*
 * Turns pitch and roll measured by a gyro into pitch and roll about the axes of a structure whose
 * heading differs from the gyro's. Setting any of the four inputs recomputes the solution through
 * UpdateSolution. That method hands PitchRollRotator the heading difference and stores its results
 * in degrees. Only the two solution properties raise change notices.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Services;
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    public class RotatePitchRollViewModel : WindowBase
    {
        #region Constructor

        /// <summary>
        /// All angles start as Angle.Empty, so the first input that is set is combined with empty
        /// values for the others.
        /// </summary>
        public RotatePitchRollViewModel()
        {
            DisplayName = "Rotate Pitch/Roll";
            gyroHeading = Angle.Empty;
            gyroPitch = Angle.Empty;
            gyroRoll = Angle.Empty;
            structureHeading = Angle.Empty;
            solutionPitch = Angle.Empty;
            solutionRoll = Angle.Empty;
        }

        #endregion //Constructor

        #region Properties

        private bool isUpdated;
        public bool IsUpdated
        {
            get { return isUpdated; }
            set
            {
                isUpdated = value;
                NotifyOfPropertyChange(() => IsUpdated);
            }
        }

        private Angle gyroHeading;
        public Angle GyroHeading
        {
            get { return gyroHeading; }
            set
            {
                gyroHeading = value;
                UpdateSolution();
            }
        }
        
        private Angle gyroPitch;
        public Angle GyroPitch
        {
            get { return gyroPitch; }
            set
            {
                gyroPitch = value;
                UpdateSolution();
            }
        }
        
        private Angle gyroRoll;
        public Angle GyroRoll
        {
            get { return gyroRoll; }
            set
            {
                gyroRoll = value;
                UpdateSolution();
            }
        }
        
        private Angle structureHeading;
        public Angle StructureHeading
        {
            get { return structureHeading; }
            set
            {
                structureHeading = value;
                UpdateSolution();
            }
        }

        private Angle solutionPitch;
        public Angle SolutionPitch
        {
            get { return solutionPitch; }
            set
            {
                // Stores the value without notifying or recalculating; the next input change
                // replaces it.
                solutionPitch = value;
            }
        }

        private Angle solutionRoll;
        public Angle SolutionRoll
        {
            get { return solutionRoll; }
            set
            {
                solutionRoll = value;
            }
        }        

        #endregion //Properties

        #region Methods

        /// <summary>
        /// The rotation angle is structure heading minus gyro heading. For a structure at 90
        /// degrees and a gyro at 30 degrees, 60 degrees is passed. Results are written to the
        /// fields and then notified, since the solution setters raise no notices.
        /// </summary>
        private void UpdateSolution()
        {
            double outputPitch = 0;
            double outputRoll = 0;
            PitchRollRotator.RotatePitchRoll(gyroPitch.DecimalDegrees, gyroRoll.DecimalDegrees, (structureHeading - gyroHeading).DecimalDegrees,  out outputPitch, out outputRoll);
            solutionPitch = new Angle(outputPitch, AngleUnit.Degree);
            solutionRoll = new Angle(outputRoll, AngleUnit.Degree);
            NotifyOfPropertyChange(() => SolutionPitch);
            NotifyOfPropertyChange(() => SolutionRoll);
        }
        #endregion //Methods
    }
}
