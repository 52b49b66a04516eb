/*
 * Chooses an enum value from boolean expressions. Options and variables are only stored until
 * GetResult runs. GetResult rebuilds one ConditionalEvaluator per option with the current
 * variables and returns the first option whose expression is true, or DefaultResult if none is.
 */
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Expressions
{
	public class SwitchEvaluator<T> where T:System.Enum
	{
		readonly Dictionary<T, string> resultExpressions = new Dictionary<T, string>();
		private readonly List<ConditionalEvaluator<T>> evaluators = new List<ConditionalEvaluator<T>>();
		private Dictionary<string, double> variables = new Dictionary<string, double>();
		public SwitchEvaluator(T defaultResult)
		{
			DefaultResult = defaultResult;
		}
		public T DefaultResult { get; }

		public void AddOption(T option, string expression)
		{
			// Adding the same option again replaces its earlier expression.
			resultExpressions[option] = expression;
		}

		public void SetVariable(string variableName, double value)
		{
			variables[variableName] = value;
		}

		private void Init()
		{
			evaluators.Clear();
			foreach (KeyValuePair<T, string> pair in resultExpressions)
			{
				var evaluator = new ConditionalEvaluator<T>(pair.Key);
				foreach (string variableName in variables.Keys)
				{
					evaluator.SetVariable(variableName, variables[variableName]);
				}
				evaluator.SetExpression(pair.Value);
				evaluators.Add(evaluator);
			}
		}
		
		public T GetResult()
		{
			// Rebuilding on each call lets variables set after AddOption reach every expression,
			// at the cost of recompiling all of them each time.
			Init();
			foreach (ConditionalEvaluator<T> evaluator in evaluators)
			{
				var eval = evaluator.Evaluate();
				if (eval)
				{
					return evaluator.ResultIfTrue;
				}
			}
			return DefaultResult;
		}
	}

}
