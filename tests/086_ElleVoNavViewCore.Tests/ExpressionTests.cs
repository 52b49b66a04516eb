/*
 * Covers expression evaluation over named values. KeyedValueExpression reads bracketed names from
 * a DataMonitor built with the helpers imported from ObservationDisplayTests. ExpressionValidator
 * checks a script against a list of allowed names. ExpressionGroupSolver resolves expressions that
 * refer to fixed inputs and to one another.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Expressions;
using ElleVo.NavViewCore.Observations;
using Xunit;
using static ElleVo.NavViewCore.Tests.ObservationDisplayTests;

namespace ElleVo.NavViewCore.Tests
{
    public class ExpressionTests
    {
        [Fact]
        public void ExpressionIsEvaluatedOverTheMonitoredObservationValues()
        {
            var depth = NewSource("Echosounder");
            var altitude = NewSource("Altimeter");
            // The names in brackets match these display names, and values are read in metres.
            var monitor = Monitor(Item("Depth", depth, LengthUnit.Metre, "0.00 u"),
                                  Item("Altitude", altitude, LengthUnit.Metre, "0.00 u"));
            depth.Publish(new DistanceObservation(TimeSpan.FromSeconds(1), Length.FromMetres(40.0)));
            altitude.Publish(new DistanceObservation(TimeSpan.FromSeconds(1), Length.FromMetres(12.5)));

            var expression = KeyedValueExpression<double>.Create("[Depth] - [Altitude] * 2");
            var alarm = KeyedValueExpression<bool>.Create("[Altitude] < 10 || [Depth] >= 40");

            // 40 - 12.5 * 2 = 15.
            Assert.Equal(15.0, expression.Evaluate(monitor), 9);
            // 12.5 < 10 is false but 40 >= 40 is true, so the OR holds.
            Assert.True(alarm.Evaluate(monitor));
        }

        /// <summary>
        /// The syntax-error case has no fixed message, so only its status is checked.
        /// </summary>
        [Theory]
        [InlineData("Max([Depth], 3)", true, "Script OK")]
        [InlineData("[Depth] + [Speed]", false, "Variable Speed is not present in source.")]
        [InlineData("[Depth] +* 2", false, null)]
        public void ScriptsNamingMissingSourcesOrWithSyntaxErrorsAreRejected(string script, bool ok, string message)
        {
            // Only Depth and Altitude are known, so Speed is reported as missing.
            var status = ExpressionValidator<double>.CheckScript(new[] { "Depth", "Altitude" }, script);

            Assert.Equal(ok, status.Status);
            if (message != null) Assert.Equal(message, status.Message);
        }

        [Fact]
        public void ChainedExpressionsAreSolvedAndACycleIsReported()
        {
            var names = new List<string> { "A", "B", "C" };
            // C is listed before B even though it uses B, so the solver has to order them: B = 2 +
            // 1 = 3, then C = 3 * 10 = 30.
            var solver = new ExpressionGroupSolver(
                new Dictionary<string, double> { ["A"] = 2.0 },
                new Dictionary<string, string> { ["C"] = "B * 10", ["B"] = "A + 1" },
                names);

            Assert.True(solver.IsValid);
            Assert.Equal(30.0, solver.Results["C"], 9);

            var cycle = new ExpressionGroupSolver(
                new Dictionary<string, double>(),
                new Dictionary<string, string> { ["B"] = "C + 1", ["C"] = "B + 1" },
                names);
            Assert.False(cycle.IsValid);
            // B and C each wait on the other, so neither solves, and both are named in the
            // message.
            Assert.Equal("The following expressions did not solve: B,C", cycle.ErrorMessage);
        }

        [Fact]
        public void AKnownNameInsideALongerNameIsNotSubstituted()
        {
            // A is a prefix of AB. Replacing A as plain text would spoil AB, so the expected 5 + 2
            // = 7 requires whole-name matching.
            var solver = new ExpressionGroupSolver(
                new Dictionary<string, double> { ["A"] = 2.0, ["AB"] = 5.0 },
                new Dictionary<string, string> { ["C"] = "AB + A" },
                new List<string> { "A", "AB", "C" });

            Assert.True(solver.IsValid);
            Assert.Equal(7.0, solver.Results["C"], 9);
        }
    }
}
