using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ElleVo.Alarm.Models;
using ElleVo.Common;
using Xunit;

namespace ElleVo.Alarm.Tests
{
    public class AlarmRuleTests
    {
        private class Values : Dictionary<string, double>, IKeyedValue
        {
            ICollection<string> IKeyedValue.Keys => Keys;
            public double GetValue(string key) => TryGetValue(key, out var v) ? v : double.NaN;
        }

        // A condition's results hold a WPF media player, which Mono cannot load, so the condition
        // is made without them: the rule reads only its expression.
        private static Models.ConditionResult Condition(string expression)
        {
            var condition = (Models.ConditionResult)FormatterServices.GetUninitializedObject(typeof(Models.ConditionResult));
            condition.Condition = expression;
            return condition;
        }

        [Fact]
        public void RuleRaisesAndClearsWithTheValuesFed()
        {
            var values = new Values { ["Depth"] = 12, ["Speed"] = 1 };
            var rule = new ExpressionEvalAlarmImpl(Condition("[Depth] > 10 && [Speed] < 2"), values);

            rule.ExecuteScript();
            Assert.True(rule.Triggered);

            values["Depth"] = 8;
            rule.ExecuteScript();
            Assert.False(rule.Triggered);

            values["Depth"] = 12;
            values["Speed"] = 3;
            rule.ExecuteScript();
            Assert.False(rule.Triggered);

            // A rule whose expression does not compile counts as met, so it cannot fail silent.
            var broken = new ExpressionEvalAlarmImpl(Condition("[Depth] >"), values);
            broken.ExecuteScript();
            Assert.True(broken.Triggered);
        }

        [Theory]
        [InlineData("[Depth] >")]        // does not compile
        [InlineData("[Deep] > 10")]      // names no source
        public void BadExpressionsAreReported(string expression)
        {
            Assert.False(ExpressionEvalAlarmImpl.CheckScript(expression, new[] { "Depth" }).Status);
            Assert.True(ExpressionEvalAlarmImpl.CheckScript("[Depth] > 10", new[] { "Depth" }).Status);
        }

        [Fact]
        public void EmbeddedAlarmTakesTheConditionsOfTheOneItIsUpdatedFrom()
        {
            // Made without the constructor, whose default result holds the media player.
            EmbeddedAlarm Alarm(string expression)
            {
                var embedded = (EmbeddedAlarm)FormatterServices.GetUninitializedObject(typeof(EmbeddedAlarm));
                embedded.ConditionResults = new List<Models.ConditionResult> { Condition(expression) };
                return embedded;
            }

            var alarm = Alarm("[Depth] > 5");
            var other = Alarm("[Depth] > 10");
            other.Version = 3;

            alarm.UpdateFrom(other);

            Assert.Equal(new[] { "[Depth] > 10" }, alarm.ConditionResults.Select(c => c.Condition));
            Assert.Equal(3, alarm.Version);
        }
    }
}
