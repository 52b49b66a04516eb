using System.Collections.Generic;
using Flee.PublicTypes;

namespace ElleVo.NavViewCore.Expressions
{
	/// <summary>
	/// Compiles and evaluates one numeric expression through Flee, with known values as variables.
	/// </summary>
	public class DoubleEvaluator
	{
		/// <summary>       
		/// The context
		/// </summary>
		ExpressionContext context;
		/// <summary>       
		/// The expression
		/// </summary>
		IGenericExpression<double> expression;

		/// <summary>
		/// Expression text.
		/// </summary>
        string _expressionText;

		/// <summary>
		/// Compiles a new expression on every call, with no cache between calls.
		/// </summary>
		public static double GetResult(string expressionText, Dictionary<string, double> knownValues)
		{
			var me = new DoubleEvaluator(expressionText, knownValues);
			return me.Evaluate();
		}

		/// <summary>       
		/// Initializes a new instance of the <see cref="DoubleEvaluator" /> class.
		/// </summary>       
		public DoubleEvaluator(string expressionText, Dictionary<string, double> knownValues)
		{
			context = new ExpressionContext();

			_expressionText= expressionText;
			foreach (var knownValue in knownValues)
			{
                // Variables must be set before compiling, because Flee resolves names at compile
                // time.
                SetVariable(knownValue.Key, knownValue.Value);
            }
		}

		/// <summary>       
		/// Sets a variable in context variable table.
		/// </summary>       
		/// <param name="key">.</param>
		/// <param name="value">.</param>       
		public void SetVariable(string key, double value)
		{
			context.Variables[key] = value;
		}

		/// <summary>       
		/// Sets this expression parser.
		/// </summary>       
		private void SetExpression()
		{
			// Compile errors in the text are thrown from here and reach the caller of Evaluate.
			expression = context.CompileGeneric<double>(_expressionText);
		}

		/// <summary>
		/// Evaluates this instance.
        /// </summary>
        public double Evaluate()
		{
			SetExpression();
			return expression.Evaluate();
		}
	}
}
