/*
 * Compiles text expressions with the Flee library and evaluates them against keyed values, where
 * variables are written in square brackets. Create and ValidateExpression both rewrite C-style
 * operators, replace each bracketed name with the bare name, declare it as a double variable and
 * compile to T. Create keeps the context and the set of names found. Evaluate copies each of those
 * values from the IKeyedValue into the shared context before running the compiled expression.
 */
using Flee.PublicTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ElleVo.Common;

namespace ElleVo.NavViewCore.Expressions
{
    public class KeyedValueExpression<T>
    {
        /// <summary>
        /// Lazy match, so in "[a]+[b]" group 1 yields "a" and then "b" instead of one match
        /// "a]+[b".
        /// </summary>
        private const string Pattern = @"\[(.*?)\]";

        /// <summary>
        /// Rewrites &amp;&amp;, || and == to Flee's AND, OR and =, and strips "Math." because Math
        /// is imported, so "Math.Sqrt([x])" becomes "Sqrt([x])".
        /// </summary>
        private static string PreprocessExpression(string expression)
        {
            return expression
                .Replace("&&", "AND")
                .Replace("||", "OR")
                .Replace("==", "=")
                .Replace("Math.", "");
        }

        public static KeyedValueExpression<T> Create(string expression)
        {
            var ctx = new ExpressionContext();

            ctx.Imports.AddType(typeof(Math));

            var processedExpression = PreprocessExpression(expression);

            var keys = new HashSet<string>();

            // Replace swaps every occurrence, and the key set and the variable check ignore
            // repeats, so "[x]*[x]" adds one key and declares x once.
            foreach (Match match in Regex.Matches(expression, Pattern))
            {
                var key = match.Groups[1].Value;
                keys.Add(key);

                processedExpression = processedExpression.Replace(match.Groups[0].Value, key);

                if (!ctx.Variables.ContainsKey(key))
                {
                    ctx.Variables.DefineVariable(key, typeof(double));
                }
            }

            var genericExpression = ctx.CompileGeneric<T>(processedExpression);

            return new KeyedValueExpression<T>(ctx, genericExpression, keys);
        }

        public static void ValidateExpression(string expression, ICollection<string> variables)
        {
            var ctx = new ExpressionContext();

            ctx.Imports.AddType(typeof(Math));

            var processedExpression = PreprocessExpression(expression);


            foreach (Match match in Regex.Matches(expression, Pattern))
            {
                var key = match.Groups[1].Value;
                // A bracketed name missing from the list throws before any compiling is done.
                if (!variables.Contains(key))
                {
                    throw new ArgumentException($"Variable {key} is not present in source.");
                }
                processedExpression = processedExpression.Replace(match.Groups[0].Value, key);
            }

            // Every offered name is declared, not only the ones used, so bare names in the list
            // also compile.
            foreach (var variable in variables)
            {
                ctx.Variables.DefineVariable(variable, typeof(double));
            }

            // Compiled only to surface errors as exceptions; the result is discarded.
            ctx.CompileGeneric<T>(processedExpression);
        }

        private readonly ExpressionContext _context;
        private readonly HashSet<string> _attributeMap;
        private readonly IGenericExpression<T> _genericExpression;
        public KeyedValueExpression(ExpressionContext context, IGenericExpression<T> genericExpression, HashSet<string> attributeMap)
        {
            _context = context;
            _attributeMap = attributeMap;
            _genericExpression = genericExpression;
        }

        /// <summary>
        /// Each call overwrites the context variables for the keys found at creation, so the result
        /// depends only on the current keyedValue.
        /// </summary>
        public T Evaluate(IKeyedValue keyedValue)
        {
            foreach (var variable in _attributeMap)
            {
                var value = keyedValue.GetValue(variable);
                _context.Variables[variable] = value;
            }

            return _genericExpression.Evaluate();
        }
    }
}
