/*
 * Runs an alarm rule written in Lua through MoonSharp. SetupScript executes the script text,
 * exposes a ScriptData object as the global Data and looks up the global function setalarm.
 * ExecuteScript calls that function with Value1 to Value4, then copies the level, colours and
 * message the script stored on Data. Setting ScriptText triggers SetupScript, so the script must
 * be set before ExecuteScript.
 */
using System;
using System.Collections.Generic;
using ElleVo.Alarm.Interfaces;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using MoonSharp.Interpreter;

namespace ElleVo.Alarm.Models
{
    /// <summary>
    /// Object the Lua script writes its results to; the attribute lets MoonSharp expose its members
    /// once the assembly is registered.
    /// </summary>
    [MoonSharpUserData]
    internal class ScriptData
    {
        public AlarmLevel AlarmLevel { get; private set; }

        public void SetAlarmLevel(string level)
        {
            // Enum.Parse expects a member name of AlarmLevel and throws on any other text.
            AlarmLevel = (AlarmLevel)Enum.Parse(typeof(AlarmLevel), level);
        }


        public System.Windows.Media.SolidColorBrush Foreground { get; set; }
        public void SetForeground(string colourName)
        {
            // ConvertFromString accepts colour names as well as hex forms such as #FF0000.
            var colourFromString = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colourName);
            Foreground = new System.Windows.Media.SolidColorBrush(colourFromString);
        }

        public System.Windows.Media.SolidColorBrush Background { get; set; }
        public void SetBackground(string colourName)
        {
            var colourFromString = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colourName);
            Background = new System.Windows.Media.SolidColorBrush(colourFromString);
        }

        public string Message { get; set; }

    }
    public class LuaAlarmImpl :  IAlarmImpl
    {
        private Script script;
        private string scriptText;
        DynValue luaAlarmFunction;

        public LuaAlarmImpl()
        {
            Values = new Dictionary<string, double>();
        }

        public string ScriptText
        {
            get { return scriptText; }
            set
            {
                scriptText = value;
                SetupScript(scriptText);
            }
        }



        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double Value3 { get; set; }
        public double Value4 { get; set; }

        private Dictionary<string, double> Values { get; set; }

        public AlarmLevel AlarmLevel { get; private set; }
        
        public System.Windows.Media.SolidColorBrush Foreground { get; private set; }
        public System.Windows.Media.SolidColorBrush Background { get; private set; }
        public string Message { get; private set; }
        public double FontSize { get; set; }
        public bool IsFlashing { get; set; }

        internal ScriptData Data { get; set; }

        /// <summary>
        /// Resets the key set and marks every value NaN until UpdateValue supplies it; UpdateValue
        /// also adds keys that were not listed.
        /// </summary>
        public void UpdateKeys(List<string> keys)
        {
            Values.Clear();
            foreach (var key in keys)
            {
                Values.Add(key, double.NaN);
            }
        }

        public void UpdateValue(string key, double value)
        {
            Values[key] = value;
        }

        public bool ValidateScript(string candidate, List<string> keys)
        {
            return true;
        }
        
        /// <summary>
        /// Each setup creates a new interpreter and a new ScriptData, so results from an earlier
        /// script do not carry over. The script body runs in DoString before Data is assigned, so
        /// only code inside setalarm can use Data.
        /// </summary>
        public void SetupScript(string text)
        {
            UserData.RegisterAssembly(null,false);
            Data = new ScriptData();
            
            script = new Script();
            script.DoString(text);
            script.Globals["Data"] = Data;
            luaAlarmFunction = script.Globals.Get("setalarm");
        }
        
        /// <summary>
        /// Data persists between calls, so any result the script does not set on this run keeps its
        /// value from the previous run.
        /// </summary>
        public void ExecuteScript()
        {
            script.Call(luaAlarmFunction, Value1, Value2, Value3, Value4);
            AlarmLevel = Data.AlarmLevel;
            Foreground = Data.Foreground;
            Background = Data.Background;
            Message = Data.Message;
        }

    }
}
