using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Interface defining common contract for various unit types (Length, Mass, Time,
    /// Pressure, Temperature etc.) and their associated values.
    /// <para>
    /// The values are immutable.
    /// </para>
    /// <para>
    /// Comparison and equalty methods are not checking unit.
    /// Conversion (Add, Multiply..) need to take unit into account.
    /// toXElement is creating a unit uom code rather than the unit at the moment
    /// </para>
    /// <para>
    /// The implementing class does not need to implement IEquatable. The public equals method is
    /// implemented in the helper base class.
    /// </para>
    /// </summary>
    public interface IUnit<T> : IFormattable, IComparable<T>, IEquatable<T>
    {
        /// <summary>
        /// Converts the unit object into a XML object.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        XElement ToXElement(XName name);

        /// <summary>
        /// Arithmetic converts for unit, unlike comparison and equality, which compare only the
        /// value.
        /// </summary>
        T Add(T value);
        T Subtract(T value);
        T Multiply(double value);
        T Divide(T value);
        /// <summary>
        /// Returns a new instance in the requested unit, because values are immutable.
        /// </summary>
        T ToUnitType(Unit unit);

        /// <summary>
        /// Asserts if the value is a valid double.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// A raw number in the instance's own unit; check IsValid before using it.
        /// </summary>
        double Value { get; }
    }
}
