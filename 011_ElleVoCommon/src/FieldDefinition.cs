/*
 * Describes one data field, with its name, id, type, tag, multiplier, sigma, unit and culture, and
 * builds concrete definitions from XML or from another definition. The factory maps a
 * FieldDefinitionType to the delimited, fixed-length or Modbus subclass. The base class holds the
 * shared settings, reads them from XML attributes and writes them back with ToXElement.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.Common
{
	#region FieldDefinitionFactory

	public static class FieldDefinitionFactory
	{


		/// <summary>
		/// Any type other than the three handled values throws NotImplementedException.
		/// </summary>
		public static FieldDefinition CreateFromType(FieldDefinitionType type, XElement element)
		{
			if (type == FieldDefinitionType.Delimited)
				return new DelimitedFieldDefinition(element);
			if (type == FieldDefinitionType.FixedLength)
				return new FixedLengthFieldDefinition(element);
			if (type == FieldDefinitionType.Modbus)
				return new ModbusFieldDefinition(element);

			throw new NotImplementedException();
		}

		public static FieldDefinition CreateFromOther(FieldDefinitionType newType, FieldDefinition fd)
		{
			if (newType == FieldDefinitionType.Delimited)
				return new DelimitedFieldDefinition(fd);
			if (newType == FieldDefinitionType.FixedLength)
				return new FixedLengthFieldDefinition(fd);
			// Only the Modbus branch needs a Modbus source; any other source becomes null through
			// the cast, and that null reaches the Modbus copy constructor.
			if (newType == FieldDefinitionType.Modbus)
				// ReSharper disable once PossibleNullReferenceException
				return new ModbusFieldDefinition(fd as ModbusFieldDefinition);
			throw new NotImplementedException();
		}
	}

	#endregion

	#region FieldDefinition

	[DebuggerDisplay("Type:{FieldType} Name:{Name} UnitName:{UnitName} Value:{Value}")]
	public abstract class FieldDefinition : IUniqueField, IUniqueName
	{
		#region Properties

		public string Name { get; set; }

		public string Description { get; }

		public Guid Id { get; set; }

		public FieldType FieldType { get; set; }

		public string Tag { get; set; }

		public double Multiplier { get; set; }

		public double Sigma { get; set; }

		public string UnitName { get; set; }

		public abstract bool IsValid { get; }

		public CultureInfo CultureInfo { get; set; }

		public object Value { get; protected set; }

		public Field Field { get; set; }

		#endregion

        #region Public Methods

        public string GetFieldStringValue()
        {
            // Field must be assigned first; with a null Field this throws NullReferenceException.
            return Field.GetStringValue();
        }

		public void SetFieldAngleValue(Angle value)
        {
            Value = value;
        }

		public abstract void UpdateField();
        #endregion

        #region Constructor 

        /// <summary>
        /// Copy Constructor
        /// </summary>
        internal FieldDefinition(FieldDefinition other)
        {
            // Id is copied as well, so the copy shares the original's identity; Description, Value
            // and Field are not copied.
            Id = other.Id;
            Name = other.Name;
            FieldType = other.FieldType;
            UnitName = other.UnitName;
            Tag = other.Tag;
            Multiplier = other.Multiplier;
            Sigma = other.Sigma;
            CultureInfo = other.CultureInfo;
        }


		/// <summary>
		/// Default Constructor
		/// </summary>
		protected FieldDefinition()
        {
            // Each instance gets a fresh Guid, with placeholder name "-" and unit "--" until real
            // values are assigned.
            Id = Guid.NewGuid();
            Name = "-";
            FieldType = FieldType.Unknown;
            UnitName = "--";
            Tag = string.Empty;
            Multiplier = 1.0;
            Sigma = 0.0;
            CultureInfo = CultureInfo.CurrentCulture;
        }

        protected FieldDefinition(XElement element)
        {
			Name = element.GetAttributeValue<string>("Name");

			// When the Id attribute is empty or absent, Id stays Guid.Empty; a malformed value
			// makes Guid.Parse throw FormatException. CultureInfo is not read here, so it stays
			// null on this path.
			var id = element.GetAttributeValue<string>("Id");
            if (!string.IsNullOrEmpty(id))
            {
                Id = Guid.Parse(id);
            }

			Tag = element.GetAttributeValue("Tag", string.Empty);

			FieldType = element.GetAttributeValue<FieldType>("FieldType");

			UnitName = element.GetAttributeValue<string>("UnitName");

			Multiplier = element.GetAttributeValue("Multiplier", 1.0);

			Sigma = element.GetAttributeValue("Sigma", 0.0);
		}
        #endregion

        #region ToXElement

        public virtual XElement ToXElement(XName xName)
        {
            // An empty or null UnitName is written as "N/A", so reading the element back gives
            // "N/A" rather than an empty name; CultureInfo, Description and Value are not written.
            return new XElement(xName,
                new XAttribute("Name", Name),
                new XAttribute("Id", Id),
                new XAttribute("FieldType", FieldType),
                new XAttribute("Tag", Tag),
                new XAttribute("UnitName", string.IsNullOrEmpty(UnitName) ? "N/A" : UnitName),
                new XAttribute("Multiplier", Multiplier),
                new XAttribute("Sigma", Sigma));
        }

        #endregion
    }

    #endregion
}
