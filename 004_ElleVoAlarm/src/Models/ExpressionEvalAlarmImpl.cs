/*
 * Represents an alarm condition held as text: the condition string of a ConditionResult is
 * compiled into a KeyedValueExpression<bool>, and ExecuteScript evaluates it against the
 * IKeyedValue given at construction to set Triggered. AlarmLevel and Message come straight from
 * the ConditionResult's results.
 */
using System.Collections.Generic;
using ElleVo.Alarm.Interfaces;
using ElleVo.Common;
using ElleVo.Common.Interfaces;

namespace ElleVo.Alarm.Models
{
    internal class ExpressionEvalAlarmImpl : IAlarmImpl
    {
        private KeyedValueExpression<bool> _keyedValueExpression;
        private readonly IKeyedValue valueProvider;

        public ExpressionEvalAlarmImpl(ConditionResult conditionResult, IKeyedValue valueProvider)
        {
            this.ConditionResult = conditionResult;
            this.valueProvider = valueProvider;
            SetupScript(conditionResult.Condition);
        }

        public ConditionResult ConditionResult { get; }

        public AlarmLevel AlarmLevel => this.ConditionResult.Results.AlarmLevel;
        public string Message => this.ConditionResult.Results.Message;


        public string ScriptText { get; set; }

        public void SetupScript()
        {
            SetupScript(this.ConditionResult.Condition);
        }

        /// <summary>
        /// Compilation errors are swallowed, and blank text skips compilation. Either way the field
        /// keeps its previous expression, which is null on the first call.
        /// </summary>
        public void SetupScript(string text)
        {
            ScriptText = text;
            try { 
                if (!string.IsNullOrWhiteSpace(ScriptText))
                {
                    _keyedValueExpression =  KeyedValueExpression<bool>.Create(ScriptText);
                }
            }
            catch (System.Exception )
            {
            }
        }

        public bool Triggered { get; private set; }

        public bool ValidateScript(string candidate, List<string> keys)
        {
            return true;
        }

        public void ExecuteScript()
        {
            // Without a compiled expression the alarm counts as triggered.
            if (_keyedValueExpression != null)
                Triggered = _keyedValueExpression.Evaluate(valueProvider);
            else
                Triggered = true;
        }

        /// <summary>
        /// Checks an expression against a set of available variable names and returns the exception
        /// message as a failed status instead of throwing.
        /// </summary>
        public static StatusMessage CheckScript(string expression, ICollection<string> variables)
        {
            try
            {
                KeyedValueExpression<bool>.ValidateExpression(expression, variables);
                return new StatusMessage(true, "Script OK");
            }
            catch (System.Exception ex)
            {
                return new StatusMessage(false, ex.Message);
            }
        }


    }
}
