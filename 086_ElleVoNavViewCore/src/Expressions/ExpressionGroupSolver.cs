using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElleVo.NavViewCore.Expressions
{
	/// <summary>
	/// Solves named expressions that may refer to each other by repeatedly substituting solved
	/// values.
	/// </summary>
	public class ExpressionGroupSolver
	{
		private const int MAXRECURSION = 10;
		private readonly List<string> _validVariableNames;   
		public ExpressionGroupSolver(Dictionary<string, double> knownValues, Dictionary<string, string> expressionVariables, List<string> validVariableNames)
		{
			_validVariableNames = validVariableNames;   
			ErrorMessage = string.Empty;
			try
			{
				// The expressionVariables and knownValues dictionaries passed in are modified in
				// place and returned as results.
				var results = CalculateRecursively(expressionVariables, knownValues, 0, MAXRECURSION);
				Results = results;
				// Valid only when every expression was solved and removed from the input.
				IsValid = !expressionVariables.Any();
			}
			catch (Exception)
			{
				IsValid = false;
				// Any evaluation error discards all results, including values solved before the
				// failure.
				Results = new Dictionary<string, double>();
			}

			OutstandingExpressions = expressionVariables;
			if (!IsValid)
			{
				ErrorMessage = "The following expressions did not solve: "+string.Join(",", OutstandingExpressions.Keys);
			}
		}

		/// <summary>
		/// Will solve a set of chained together uni-variant expressions. 
		/// </summary>
		/// <param name="inputExpressions">The set of name value pairs. </param>
		/// <param name="knownValues">Pre loaded values for other variables. </param>
		/// <param name="depth">Current recursion level. </param>
		/// <param name="maxDepth">Max recursion depth. </param>
		/// <returns>
		/// A dictionary of Name value pairs. 
		/// </returns>
		private Dictionary<string, double> CalculateRecursively(Dictionary<string, string> inputExpressions, Dictionary<string, double> knownValues, int depth, int maxDepth)
		{
			if (!inputExpressions.Any())
				return knownValues;

			// reached maximum recursion depth and still did not solve the equations
			if (depth == maxDepth)
			{
				return knownValues;
			}
			foreach (string key in inputExpressions.Keys.ToArray())
			{
				var expressionText = inputExpressions[key];
				   
				foreach (var knownValue in knownValues)
				{
					// Whole-name replacement: a known name that is part of a longer name is left
					// untouched inside that name.
					expressionText = Regex.Replace(expressionText, WholeNamePattern(knownValue.Key), knownValue.Value.ToString(CultureInfo.InvariantCulture));
				}

				inputExpressions[key] = expressionText;

				// Evaluated only when no valid variable name remains in the text after
				// substitution.
				if (!Contains(expressionText, _validVariableNames).Any())
				{
					var value = DoubleEvaluator.GetResult(expressionText, knownValues);
					// The solved value becomes available to later keys in the same pass.
					knownValues[key] = value;
					inputExpressions.Remove(key);
				}
			}
			return CalculateRecursively(inputExpressions, knownValues, depth+1, maxDepth);
		}		

		/// <summary>
		/// Returns a list of variable names contained in a mathematical expression
		/// </summary>
		/// <param name="expression">Input mathematical expression</param>
		/// <param name="possibleContents">A list of possible variable values </param>
		private static List<string> Contains(string expression, IEnumerable<string> possibleContents)
		{
			List<string> containedValues = new List<string>();
			foreach (string possibleContent in possibleContents)
			{
				// Whole-name match, so a name such as "A" is not found inside "AB".
				if (Regex.IsMatch(expression, WholeNamePattern(possibleContent)))
				{
					containedValues.Add(possibleContent);
				}
			}

			return containedValues;
		}  

		private static string WholeNamePattern(string name)
		{
			return @"(?<!\w)" + Regex.Escape(name) + @"(?!\w)";
		}

		/// <summary>
		/// Results are stored here.
		/// </summary>
		public Dictionary<string, double> Results { get; }

		/// <summary>
		/// Gets the outstanding expressions those that did not get validly parsed. 
		/// </summary>
		public Dictionary<string, string> OutstandingExpressions { get; }

		/// <summary>
		/// Gets a value indicating whether the validity of the group. 
		/// </summary>
		public bool IsValid { get; }

		/// <summary>
		/// Gets any error message in the case of an invalid group. 
		/// </summary>
		public string ErrorMessage { get; }      
	}
}
