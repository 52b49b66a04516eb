/*
 * Exported through MEF as an ICalculationFactory; creates a predicted-position calculation for a
 * given Id, or rebuilds one from XML written by PredictedPositionCalculation.ToXElement.
 */
using ElleVo.Calculations.Models;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.Calculations.PredictedPosition.Models;

/// <summary>
/// Represents the predicted position calculation factory.
/// </summary>
[Export(typeof(ICalculationFactory))]
internal class PredictedPositionCalculationFactory : ICalculationFactory
{
    /// <inheritdoc/>
    public string TypeName => PredictedPositionCalculation.CalculationTypeDisplayName;

    /// <inheritdoc/>
    public string TypeDescription => "Calculates predicted position given current position, heading and linear/angular velocities.";

    /// <inheritdoc/>
    public string LicenseGroup => string.Empty;

    /// <inheritdoc/>
    public ICalculation CreateCalculation(Guid id, string defaultName) => new PredictedPositionCalculation(id);

    /// <inheritdoc/>
    public ICalculation CreateCalculation(XElement element)
    {
        // Only elements whose Type attribute equals CalculationType are handled, and any other
        // returns null; the Id attribute must parse as a Guid, and only the config is loaded here,
        // with wiring left to OnLoaded.
        if ((string)element.Attribute("Type") == PredictedPositionCalculation.CalculationType)
        {
            PredictedPositionCalculation calculation = new((Guid)element.Attribute("Id"));
            calculation.FromXElement(element);

            return calculation;
        }

        return null;
    }
}
