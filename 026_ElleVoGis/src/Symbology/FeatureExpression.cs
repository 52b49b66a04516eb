/*
 * Compiles a bracketed column expression into a Flee generic expression and evaluates it feature
 * by feature. Create rewrites C#-style operators into Flee syntax and swaps each column reference
 * for a one-letter variable, typed from a sample feature's value. It also records which column
 * feeds each variable. Evaluate copies a feature's values into the shared ExpressionContext
 * variables and then runs the compiled expression, so each call overwrites the previous inputs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Flee.PublicTypes;
using NetTopologySuite.Features;

namespace ElleVo.Gis.Symbology
{
    internal class FeatureExpression<T>
    {
        public static FeatureExpression<T> Create(IFeature feature, string expression)
        {
            // create pass-through wrapper to update and evaluate
            // note that the expression needs munging before evaluating, 
            // as flee only supports a portion of the language e.g. no curly braces, etc.
            var expressionContext = new ExpressionContext();
            // Importing Math lets its functions be called without qualification, which is why
            // "Math." is removed from the text below.
            expressionContext.Imports.AddType(typeof(Math));
            var attributeMap = new Dictionary<string, string>();

            const string pattern = @"\[(.*?)\]";
            // map the column names to variable names e.g. [column] => a
            var currentColumn = 'a';
            // Example: "[Pop] > 100 && [Kind] == 'x'" ends as "a > 100 AND b = 'x'" once the
            // column loop has run.
            var fleeExpression = expression
                .Replace("&&", "AND")
                .Replace("||", "OR")
                .Replace("==", "=")
                .Replace("Math.", "");
            // Matches come from the original text. Replace swaps every copy of a token at once,
            // and a repeated column reuses its variable through attributeMap.
            var matches = Regex.Matches(expression, pattern);
            foreach (Match match in matches)
            {
                var columnName = match.Groups[1].Value;
                if (feature.Attributes.Exists(columnName))
                {
                    // The variable's type is the runtime type of this attribute's value on the
                    // sample feature, so later features must supply compatible values.
                    var columnType = feature.Attributes[columnName].GetType();
                    string variableName;
                    if (!attributeMap.TryGetValue(columnName, out variableName))
                    {
                        variableName = currentColumn.ToString();
                    }
                    fleeExpression = fleeExpression.Replace(match.Groups[0].Value, variableName);
                    if (!expressionContext.Variables.ContainsKey(variableName))
                    {
                        expressionContext.Variables.DefineVariable(variableName, columnType);
                        attributeMap.Add(columnName, variableName);
                        currentColumn++;
                    }
                }
                else
                {
                    // When the exact name is absent, a case-insensitive match maps the token to
                    // the real attribute, so [pop] reads Pop.
                    foreach (var name in feature.Attributes.GetNames())
                    {
                        if (string.Equals(name, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var columnType = feature.Attributes[name].GetType();
                            string variableName;
                            if (!attributeMap.TryGetValue(name, out variableName))
                            {
                                variableName = currentColumn.ToString();
                            }
                            fleeExpression = fleeExpression.Replace(match.Groups[0].Value, variableName);
                            if (!expressionContext.Variables.ContainsKey(variableName))
                            {
                                expressionContext.Variables.DefineVariable(variableName, columnType);
                                attributeMap.Add(name, variableName);
                                currentColumn++;
                            }
                        }
                    }
                }
            }

            // Flee throws here if the rewritten text does not compile to T.
            var genericExpression = expressionContext.CompileGeneric<T>(fleeExpression);
            return new FeatureExpression<T>(expressionContext, genericExpression, attributeMap);
        }

        private readonly Dictionary<string, string> _attributeMap;
        private readonly ExpressionContext _context;
        private readonly IGenericExpression<T> _genericExpression;

        public FeatureExpression(
            ExpressionContext context,
            IGenericExpression<T> genericExpression,
            Dictionary<string, string> attributeMap)
        {
            _context = context;
            _attributeMap = attributeMap;
            _genericExpression = genericExpression;
        }

        /// <summary>
        /// Each mapped column is read from this feature by its real name and stored in its
        /// variable. Attributes the expression never named are not read.
        /// </summary>
        public T Evaluate(IFeature feature)
        {
            foreach (var attributePair in _attributeMap)
            {
                var value = feature.Attributes.GetOptionalValue(attributePair.Key);
                _context.Variables[attributePair.Value] = value;
            }

            return _genericExpression.Evaluate();
        }
    }
}
