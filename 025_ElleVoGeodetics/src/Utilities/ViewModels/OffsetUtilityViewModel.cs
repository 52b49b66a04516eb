/*
 * Converts between a reference point and an offset point, given X, Y and Z offsets and heading,
 * pitch and roll offsets. CalcRemote works from the reference position, elevation and attitude to
 * the offset point, and CalcReference works back from the offset point. Each direction first
 * derives the attitude and then moves the 3D position by the linear offset, turned through a
 * rotation built from the reference attitude. All values are plain properties, so each calculation
 * ends with Refresh to update the view.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using Microsoft.Win32;
using ElleVo.Common.Commands;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    public class OffsetUtilityViewModel : WindowBase
    {
        private RelayCommand calcRemoteCommand;
        private RelayCommand calcReferenceCommand;

        /// <summary>
        /// Gives every position Geographic2D.Default and every length and angle Empty, so the view
        /// has values to show before any calculation; SelectedAttitudeOffsetConvention keeps its
        /// enum default.
        /// </summary>
        public OffsetUtilityViewModel()
        {
            this.DisplayName = "Offset Utility";
            this.ReferencePosition = Geographic2D.Default;
            this.ReferenceElevation = Length.Empty;
            this.ReferencePitch = Angle.Empty;
            this.ReferenceHeading = Angle.Empty;
            this.ReferenceRoll = Angle.Empty;
            this.XOffset = Length.Empty;
            this.YOffset = Length.Empty;
            this.ZOffset = Length.Empty;
            this.HeadingOffset = Angle.Empty;
            this.PitchOffset = Angle.Empty;
            this.RollOffset = Angle.Empty;
            this.OffsetPosition = Geographic2D.Default;
            this.OffsetElevation = Length.Empty;
            this.OffsetPitch = Angle.Empty;
            this.OffsetHeading = Angle.Empty;
            this.OffsetRoll = Angle.Empty;
        }

        #region Reference Position
        public Geographic2D ReferencePosition { get; set; }
        public Length ReferenceElevation { get; set; }
        public Angle ReferencePitch { get; set; }
        public Angle ReferenceRoll { get; set; }
        public Angle ReferenceHeading { get; set; }
        #endregion

        #region Offsets

        public Length XOffset { get; set; }
        public Length YOffset { get; set; }
        public Length ZOffset { get; set; }
        public Angle HeadingOffset { get; set; }
        public Angle PitchOffset { get; set; }
        public Angle RollOffset { get; set; }

        /// <summary>
        /// Pairs each convention with its label for a selection list; a new sequence is yielded on
        /// every enumeration.
        /// </summary>
        public IEnumerable<System.Tuple<AttitudeOffsetConvention, string>> AttitudeOffsetConventionOptions
        {
            get
            {
                yield return System.Tuple.Create(AttitudeOffsetConvention.AlignedWithOffset, "Offset Location");
                yield return System.Tuple.Create(AttitudeOffsetConvention.AlignedWithReference, "Reference");
            }
        }

        /// <summary>
        /// Decides whether the pitch and roll offsets are applied before or after the heading
        /// offset turns pitch and roll.
        /// </summary>
        public AttitudeOffsetConvention SelectedAttitudeOffsetConvention { get; set; }
        #endregion

        #region Offset Position
        public Geographic2D OffsetPosition { get; set; }
        public Length OffsetElevation { get; set; }
        public Angle OffsetPitch { get; set; }
        public Angle OffsetRoll { get; set; }
        public Angle OffsetHeading { get; set; }
        #endregion


        /// <summary>
        /// Created once on first access and reused.
        /// </summary>
        public ICommand CalcRemoteCommand => this.calcRemoteCommand ?? (this.calcRemoteCommand =
                                                     new RelayCommand(param => this.CalcRemote(), param =>
                                                         this.CanCalcRemote()));


        /// <summary>
        /// CalcRemoteAttitude writes only the offset attitude, so the rotation taken next still
        /// comes from the reference heading, pitch and roll as entered.
        /// </summary>
        void CalcRemote()
        {
            this.CalcRemoteAttitude();

            var rotation = GetRotation();
            var translation = GetOffset();
            // The reference is lifted to 3D with its elevation, moved by the offset turned through
            // the reference rotation, then split back into a 2D position and an elevation.
            var referencePosition = this.ReferencePosition.ToGeographic3D(this.ReferenceElevation).TranslateToOffsetPosition(translation,rotation);

            this.OffsetPosition = referencePosition.ToGeographic2D();
            this.OffsetElevation = referencePosition.Elevation;

            this.Refresh();
        }

        /// <summary>
        /// Built from the reference attitude in both directions, so CalcReference must set that
        /// attitude before calling this.
        /// </summary>
        Rotation3D GetRotation()
        {
            return new Rotation3D(this.ReferenceHeading, this.ReferencePitch, this.ReferenceRoll);
        }

        Engineering3D GetOffset()
        {
            return new Engineering3D(this.XOffset,this.YOffset,this.ZOffset);
        }

        /// <summary>
        /// With AlignedWithOffset, the pitch and roll offsets are added first and the sums are
        /// turned through the heading offset. Otherwise the reference pitch and roll are turned
        /// first and the offsets added afterwards.
        /// </summary>
        void CalcRemoteAttitude()
        {
            Angle pitch, roll;
            if (this.SelectedAttitudeOffsetConvention == AttitudeOffsetConvention.AlignedWithOffset)
            {
                PitchRollRotator.RotatePitchRoll(this.ReferencePitch + this.PitchOffset, this.ReferenceRoll + this.RollOffset, this.HeadingOffset, out pitch, out roll);
            }
            else
            {
                PitchRollRotator.RotatePitchRoll(this.ReferencePitch, this.ReferenceRoll, this.HeadingOffset, out pitch, out roll);
                pitch += this.PitchOffset;
                roll += this.RollOffset;
            }

            this.OffsetPitch = pitch.Normalize();
            this.OffsetRoll = roll.Normalize();

            // Heading is the plain sum of the reference and offset headings, whichever convention
            // is chosen.
            this.OffsetHeading = (this.ReferenceHeading + this.HeadingOffset).NormalizePositive();
        }


        /// <summary>
        /// Always true, so the command stays enabled whatever the inputs.
        /// </summary>
        public bool CanCalcRemote()
        {
            return true;
        }


        public ICommand CalcReferenceCommand =>
            this.calcReferenceCommand ?? (this.calcReferenceCommand =
                new RelayCommand(param => this.CalcReference(), param =>
                    this.CanCalcReference()));

        /// <summary>
        /// Order matters: CalcReferenceAttitude writes the reference heading, pitch and roll, and
        /// GetRotation then reads them, so the translation uses the recovered attitude rather than
        /// the values shown before.
        /// </summary>
        void CalcReference()
        {
            this.CalcReferenceAttitude();

            var rotation = GetRotation();
            var translation = GetOffset();
            var position = this.OffsetPosition.ToGeographic3D(this.OffsetElevation).TranslateToReferencePosition(translation,rotation);

            this.ReferencePosition = position.ToGeographic2D();
            this.ReferenceElevation = position.Elevation;
            this.Refresh();
        }


        /// <summary>
        /// Runs the steps of CalcRemoteAttitude in reverse. For AlignedWithOffset the offset pitch
        /// and roll are turned through the inverted heading offset and then the offsets subtracted;
        /// otherwise the offsets are subtracted first and the result turned back.
        /// </summary>
        void CalcReferenceAttitude()
        {

            Angle pitch, roll;
            if (this.SelectedAttitudeOffsetConvention == AttitudeOffsetConvention.AlignedWithOffset)
            {
                PitchRollRotator.RotatePitchRoll(this.OffsetPitch, this.OffsetRoll, this.HeadingOffset.Inverse(), out pitch,out roll);
                pitch -= this.PitchOffset;
                roll -= this.RollOffset;
            }
            else
            {
                PitchRollRotator.RotatePitchRoll(this.OffsetPitch - this.PitchOffset, this.OffsetRoll - this.RollOffset, this.HeadingOffset.Inverse(), out pitch, out roll);
            }

            this.ReferencePitch = pitch.Normalize();
            this.ReferenceRoll = roll.Normalize();

            // Heading is recovered by subtracting the heading offset from the offset heading.
            this.ReferenceHeading = (this.OffsetHeading - this.HeadingOffset).NormalizePositive();
        }


        /// <summary>
        /// Always true, so the command stays enabled whatever the inputs.
        /// </summary>
        public bool CanCalcReference()
        {
            return true;
        }
    }
}
