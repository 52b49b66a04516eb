/*
 * Compiles alarm expressions with Flee. Keys written in square brackets become double variables,
 * C#-style operators are rewritten into Flee's forms, and Math members are imported so they can be
 * called by bare name. Create builds a reusable compiled expression and Evaluate fills its
 * variables from an IKeyedValue on each call. ValidateExpression compiles once against a given
 * list of variable names, only to surface errors.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ElleVo.Common;
using Flee.PublicTypes;

namespace ElleVo.Alarm.Models
{
    internal class KeyedValueExpression<T>
    {
        /// <summary>
        /// Lazy match, so [a] + [b] yields the keys a and b rather than the single key a] + [b.
        /// </summary>
        const string Pattern = @"\[(.*?)\]";
        private readonly HashSet<string> _attributeMap;
        private readonly ExpressionContext _context;
        private readonly IGenericExpression<T> _genericExpression;

        private static string PreprocessExpression(string expression)
        {
            // Replace logical operators due to Flee limitations
            return expression.Replace("&&", "AND").Replace("||", "OR")
                             .Replace("==", "=")
                             .Replace("Math.", ""); // Flee doesn't require "Math." prefix
        }


        public static KeyedValueExpression<T> Create(string expression)
        {
            var context = new ExpressionContext();
            context.Imports.AddType(typeof(Math));
            // Preprocess the expression
            var modifiedExpression = PreprocessExpression(expression);

            var attributeMap = new HashSet<string>();
            // Keys are matched in the original text, and their bracketed form is replaced in the
            // rewritten one. For example, [Temp] > 5 && [Level] == 2 becomes Temp > 5 AND Level =
            // 2, with Temp and Level defined as double; a repeated key is defined only once.
            var matches = Regex.Matches(expression, Pattern);
            foreach (Match match in matches)
            {
                var key = match.Groups[1].Value;
                attributeMap.Add(key);
                modifiedExpression = modifiedExpression.Replace(match.Groups[0].Value, key);
                if (!context.Variables.ContainsKey(key))
                    context.Variables.DefineVariable(key, typeof(double));
            }

            var generic = context.CompileGeneric<T>(modifiedExpression);
            return new KeyedValueExpression<T>(context, generic, attributeMap);
        }

        /// <summary>
        /// Throws ArgumentException for any bracketed key missing from variables. Every name in
        /// variables is defined, whether used or not, and compile errors from Flee propagate.
        /// </summary>
        public static void ValidateExpression(string expression, ICollection<string> variables)
        {
            var context = new ExpressionContext();
            context.Imports.AddType(typeof(Math));
            // Preprocess the expression
            var modifiedExpression = PreprocessExpression(expression);

            var matches = Regex.Matches(expression, Pattern);
            foreach (Match match in matches)
            {
                var key = match.Groups[1].Value;
                if (!variables.Contains(key))
                    throw new ArgumentException(@"Variable " + key + " is not present in source.");

                modifiedExpression = modifiedExpression.Replace(match.Groups[0].Value, key);

            }

            foreach (var key in variables)
            {
                context.Variables.DefineVariable(key, typeof(double));
            }

            context.CompileGeneric<T>(modifiedExpression);
        }

        public KeyedValueExpression(ExpressionContext context, IGenericExpression<T> genericExpression, HashSet<string> attributeMap)
        {
            _context = context;
            _attributeMap = attributeMap;
            _genericExpression = genericExpression;
        }

        public T Evaluate(IKeyedValue keyedValue)
        {
            // Each key's value is written into the stored context before evaluating, so the result
            // uses the values current at this call.
            foreach (var key in _attributeMap)
            {
                var value = keyedValue.GetValue(key);
                _context.Variables[key] = value;
            }

            return _genericExpression.Evaluate();
        }
    }
}
