/*
 * Checks that HierarchAlarmViewModel's add guards follow Security.Level: Supervisor is refused and
 * Administrator is allowed, both for a plain add and for the RealTime top item. Security.Level is
 * shared static state, so it is saved first and restored in finally for the other tests.
 */
using System.Runtime.Serialization;
using ElleVo.Alarm.ViewModels;
using ElleVo.Common;
using Xunit;

namespace ElleVo.Alarm.Tests
{
    public class AlarmConfigAuthorityTests
    {
        [Fact]
        public void OnlyAnAdministratorMayAddAlarms()
        {
            // The guards read only the access level, so the view model is made without its service.
            var config = (HierarchAlarmViewModel)FormatterServices.GetUninitializedObject(typeof(HierarchAlarmViewModel));
            var level = Security.Level;
            try
            {
                Security.Level = Security.AccessLevel.Supervisor;
                Assert.False(config.CanAdd());
                // RealTime is the top-item name passed to the guard, which must be refused
                // alongside the plain add.
                Assert.False(config.CanAddTopItem("RealTime"));

                Security.Level = Security.AccessLevel.Administrator;
                Assert.True(config.CanAdd());
                Assert.True(config.CanAddTopItem("RealTime"));
            }
            finally
            {
                Security.Level = level;
            }
        }
    }
}
