using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Expressions;
using System.Collections.Generic;
using System.Linq;
using System;
    
namespace ElleVo.Calculations.Models
{

    /// <summary>
    /// This takes one or more inputs, as defined by the keyed value sources for
    /// this entity, and performs an equation to determine the value.  This equation
    /// can be used to determine the data monitor's value.
    /// </summary>
    internal class EquationToValue: IDoubleData
    {
        /// <summary>
        /// Stays null when the equation is blank or fails to parse, which makes ExecuteScript yield
        /// NaN.
        /// </summary>
        private KeyedValueExpression<double> _keyedValueExpression;
        private double result = double.NaN;


        /// <summary>
        /// Create an equation entity.
        /// This relies on the DataMonitor to be setup and updated for every calc cycle.
        /// </summary>
        /// <param name="equation">The equation text.</param>
        /// <param name="dataMonitor">The data monitor providing the input values.</param>
        public EquationToValue(string equation, DataMonitor dataMonitor)
        {
            this.Equation = equation;
            this.DataMonitor = dataMonitor;
            this.SetupScript(equation);
        }


        /// <summary>
        /// The data monitor
        /// </summary>
        public DataMonitor DataMonitor { get; private set; }

        /// <summary>
        /// The equation used to define this entity value.
        /// </summary>
        public string Equation { get; set; }


        /// <summary>
        /// Prepares the expression from the current equation.
        /// </summary>
        public void SetupScript()
        {
            this.SetupScript(Equation);
        }

        /// <summary>
        /// Sets the equation and prepares its expression.
        /// </summary>
        /// <param name="text">The equation text.</param>
        public void SetupScript(string text)
        {
            this.Equation = text;

            // Parse failures are swallowed so that one bad equation does not stop construction or
            // the other equations; the previous expression, if any, stays in use.
            try
            {
                // A blank equation keeps any previously created expression rather than clearing
                // it.
                if (!string.IsNullOrWhiteSpace(Equation))
                {
                    this._keyedValueExpression = KeyedValueExpression<double>.Create(Equation);
                }
            }
            catch (Exception)
            {
                //doesn't always work.
            }
        }

        /// <summary>
        /// Reports validation failures as a message instead of throwing, for display to the user.
        /// </summary>
        public static StatusMessage CheckScript(IEnumerable<string> sources, string expression)
        {
            try
            {
                KeyedValueExpression<double>.ValidateExpression(expression, sources.ToList());
                return new StatusMessage(true, "Script OK");
            }
            catch (Exception e)
            {
                return new StatusMessage(false, e.Message);
            }
        }

        /// <summary>
        /// Evaluates the expression against the data monitor.
        /// </summary>
        public void ExecuteScript()
        {
            // NaN marks a missing or unparsed expression; a result that is itself null also
            // becomes NaN.
            result = _keyedValueExpression?.Evaluate(DataMonitor) ?? double.NaN;
        }

        /// <inheritdoc />
        public double CurrentValue => this.result;
    }
}
