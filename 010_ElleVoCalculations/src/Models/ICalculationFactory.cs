/*
 * Creates calculations of one type, either new from an id and optional name or from a saved XML
 * element.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    public interface ICalculationFactory
    {
        string TypeName { get; }
        string TypeDescription { get; }
        string LicenseGroup { get; }
        ICalculation CreateCalculation(Guid id, string defaultName = null);
        ICalculation CreateCalculation(XElement element);
    }
}
