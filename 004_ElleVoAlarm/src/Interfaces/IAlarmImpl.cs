/*
 * Contract for script-driven alarm results: set up script text, validate a candidate against a key
 * list, and execute.
 */
using System.Collections.Generic;
using ElleVo.Common.Interfaces;

namespace ElleVo.Alarm.Interfaces
{
    public interface IAlarmImpl : IAlarmResults
    {
        void SetupScript(string text);

        bool ValidateScript(string candidate, List<string> keys);

        void ExecuteScript();

        string ScriptText { get; set; }
    }
}
