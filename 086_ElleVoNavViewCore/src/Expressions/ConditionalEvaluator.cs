using Flee.PublicTypes;

namespace ElleVo.NavViewCore.Expressions
{
	/// <summary>
	/// Holds a boolean Flee expression and the result that is chosen when it evaluates to true.
	/// </summary>
	public class ConditionalEvaluator<T>
	{
		/// <summary>       
		/// The context
		/// </summary>
		ExpressionContext context;
		/// <summary>       
		/// The expression
		/// </summary>
		IGenericExpression<bool> expression;

		public T ResultIfTrue {get;}

		/// <summary>       
		/// Initializes a new instance of the <see cref="ConditionalEvaluator{T}" /> class.
		/// </summary>       
		public ConditionalEvaluator(T resultIfTrue)
		{
			ResultIfTrue = resultIfTrue;
			context = new ExpressionContext();
		}

		/// <summary>       
		/// Sets a variable in context variable table.
		/// </summary>       
		/// <param name="key">.</param>
		/// <param name="value">.</param>       
		public void SetVariable(string key, double value)
		{
			// Set variables before SetExpression, because the expression is compiled against the
			// current variable table.
			context.Variables[key] = value;
		}

		/// <summary>       
		/// Sets this expression parser.
		/// </summary>       
		public void SetExpression(string expressionText)
		{
			expression = context.CompileGeneric<bool>(expressionText);
		}

		/// <summary>
		/// Evaluates this instance.
		/// </summary>
		public bool Evaluate()
		{
			// Throws if SetExpression was never called, since expression is still null.
			return expression.Evaluate();
		}	
	}
}
