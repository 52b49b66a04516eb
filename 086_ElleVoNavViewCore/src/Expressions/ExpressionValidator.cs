/*
 * Turns expression validation into a status result: the expression is checked against the offered
 * variable names, and an exception becomes a failed status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common;

namespace ElleVo.NavViewCore.Expressions
{
    public static class ExpressionValidator<T>
    {
        public static StatusMessage CheckScript(IEnumerable<string> sources, string expression)
        {
            try
            {
                KeyedValueExpression<T>.ValidateExpression(expression, sources.ToList());
                return new StatusMessage(true, "Script OK");
            }
            catch (Exception ex)
            {
                // The exception text is returned as the status message, so compile errors reach
                // the caller without propagating.
                return new StatusMessage(false, ex.Message);
            }
        }
    }
}
