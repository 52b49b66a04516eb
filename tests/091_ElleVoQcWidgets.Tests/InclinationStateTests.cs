/*
 * Checks how an InclinationState is built from a PitchRollObservation, both directly and after
 * rotating by a heading difference. Also checks that a tilt direction maps to the level bubble's
 * direction, 180° opposite.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.QcWidgets.Models;
using ElleVo.QcWidgets.ViewModels;
using Xunit;

namespace ElleVo.QcWidgets.Tests;

public class InclinationStateTests
{
    [Fact]
    public void Create_takes_pitch_roll_and_tilt_of_the_reading()
    {
        // The arguments are system time, pitch, roll and their two standard deviations, in the
        // order the asserts below read them back.
        var obs = new PitchRollObservation(TimeSpan.FromSeconds(10), Angle.FromDegrees(3), Angle.FromDegrees(4),
            Angle.FromDegrees(0.1), Angle.FromDegrees(0.2));

        var state = InclinationState.Create(obs);

        Assert.Equal(3, state.Pitch.DecimalDegrees, 9);
        Assert.Equal(4, state.Roll.DecimalDegrees, 9);
        // The body's vertical tilts by acos(cos 3° · cos 4°) = 4.99854°.
        Assert.Equal(4.99854, state.TiltMagnitude.DecimalDegrees, 4);
        Assert.Equal(0.2, state.RollStdDev.DecimalDegrees, 9);
        Assert.Equal(TimeSpan.FromSeconds(10), state.SystemTime);
    }

    [Fact]
    public void CreateRotated_turns_by_target_minus_reference_heading()
    {
        var obs = new PitchRollObservation(TimeSpan.FromSeconds(10), Angle.FromDegrees(0), Angle.FromDegrees(5),
            Angle.FromDegrees(0.1), Angle.FromDegrees(0.2));

        // Target 120° minus reference 30° is a 90° turn: by hand, the third row of
        // Ry(0)·Rx(5°)·Rz(90°) is (sin 5°, 0, cos 5°), so pitch = asin(-sin 5°) = -5° and roll = 0.
        var state = InclinationState.CreateRotated(obs, Angle.FromDegrees(30), Angle.FromDegrees(120));

        // Six decimal places are used because these values come out of trigonometry rather than
        // being copied from the reading.
        Assert.Equal(-5, state.Pitch.DecimalDegrees, 6);
        Assert.Equal(0, state.Roll.DecimalDegrees, 6);
        // The rotation turns only the tilt's direction, so its magnitude stays at the reading's 5°
        // roll.
        Assert.Equal(5, state.TiltMagnitude.DecimalDegrees, 6);
        // The spreads are copied from the reading without rotation.
        Assert.Equal(0.1, state.PitchStdDev.DecimalDegrees, 9);
        Assert.Equal(0.2, state.RollStdDev.DecimalDegrees, 9);
    }

    [Theory]
    [InlineData(45, 225)]
    [InlineData(300, 120)]
    [InlineData(180, 0)]
    public void Level_bubble_points_opposite_the_tilt(double tilt, double expected)
    {
        // The bubble is the tilt plus 180°, taken modulo 360: 45° gives 225°, 300° gives 480°,
        // which wraps to 120°, and 180° gives 0° rather than 360°.
        Assert.Equal(expected, Angle.FromDegrees(tilt).FromTiltToLevelBubble().DecimalDegrees, 9);
    }
}
