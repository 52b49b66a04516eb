/*
 * Configuration for a straight line: 2D graphics settings wrapping a line-entity config, 3D
 * settings with a clamped diameter, and the main config. The main config holds the name, the two
 * endpoint GUIDs, RowVersion and both graphics sets. Each class writes and reads its own XML
 * element, and the main config nests the other two under Graphics and Graphics3D. UpdateFrom
 * copies values into the existing nested objects instead of replacing them. RowVersion also serves
 * as the IsUpdated flag.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Maps.Views;

namespace ElleVo.StraightLineConnection
{
    /// <summary>
    /// Holds configuration parameters for a straight line and is serializable into/out of XML.
    /// </summary>
	internal class StraightLineGraphicsConfig : IEquatable<StraightLineGraphicsConfig>
	{
		#region Implementation

		static Color DefaultColor = Colors.White;

		#endregion

		/// <summary>
		/// Defaults are a visible, white, solid line two units thick.
		/// </summary>
		public StraightLineGraphicsConfig()
		{
			LineConfig = new LineEntityConfig();
			LineConfig.IsVisible = true;
			LineConfig.Line.Color = DefaultColor;
			LineConfig.Line.Thickness = 2;
			LineConfig.Line.DashArray = DashStyles.Solid.Dashes.ToArray();
		}

		/// <summary>
		/// If building the Line config throws, the defaults set by this() are kept.
		/// </summary>
		public StraightLineGraphicsConfig(XElement element) : this()
		{
			try
			{
				this.LineConfig = new LineEntityConfig(element.Element("Line"));
			}
			catch
			{
				// ignored
			}
		}

		public XElement ToXElement(XName name)
		{
			return new XElement(name, this.LineConfig.ToXElement("Line"));
		}

		/// <summary>
		/// Updates the existing LineConfig in place, so references to it held elsewhere stay
		/// current.
		/// </summary>
		public void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			this.LineConfig.FromXElement(element.Element("Line"));
		}

		public LineEntityConfig LineConfig { get; set; }

		#region Updating

		public void AssignFrom(StraightLineGraphicsConfig other)
		{
			LineConfig.AssignFrom(other.LineConfig);
		}

		#endregion

		#region IEquatable

		/// <summary>
		/// Delegates to the static object.Equals on the line configs, which also handles a null
		/// LineConfig.
		/// </summary>
		public bool Equals(StraightLineGraphicsConfig other)
		{
			if (other is null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Equals(this.LineConfig, other.LineConfig);
		}

		public void UpdateFrom(StraightLineGraphicsConfig otherGraphicsConfig)
		{
			this.LineConfig.AssignFrom(otherGraphicsConfig.LineConfig);
		}
		#endregion
	}

    /// <summary>
    /// Holds configuration parameters for a straight line 3D graphics which is serializable into/out of XML.
    /// </summary>
    internal class StraightLineGraphics3DConfig : IEquatable<StraightLineGraphics3DConfig>
    {
        #region Implementation

        static Color DefaultColor = Colors.White;
        static Length DefaultDiameter = Length.FromMetres(1);

        #endregion

        /// <summary>
        /// Any diameter assigned through the property is clamped to this range.
        /// </summary>
        public static Length MinLineDiameter = Length.FromMetres(0.01);
        public static Length MaxLineDiameter = Length.FromMetres(10);


        private Length diameter;

        public StraightLineGraphics3DConfig()
        {
            this.LineColor = DefaultColor;
            this.Diameter = DefaultDiameter;
            this.IsVisible = true;
		}

        public StraightLineGraphics3DConfig(XElement element)
            : this()
        {
            this.FromXElement(element);
        }

        public void AssignFrom(StraightLineGraphics3DConfig other)
        {
            this.LineColor = other.LineColor;
            this.Diameter = other.Diameter;
            this.IsVisible = other.IsVisible;
        }

		/// <summary>
		/// Writes IsVisible as an attribute, and the diameter and color as child elements.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			return new XElement(name, new XAttribute("IsVisible", this.IsVisible),
				this.Diameter.ToXElement("LineDiameter"),
				new XElement("LineColor", this.LineColor.ToColorString()));

		}
		public void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			// A missing or unreadable color falls back to white.
			this.LineColor = element.Element("LineColor").FromColorString(DefaultColor);
			this.Diameter = new Length(element.Element("LineDiameter"));
			// A missing IsVisible attribute reads as true.
			this.IsVisible = (bool?)element.Attribute("IsVisible") ?? true;
		}


        public Color LineColor { get; set; }

        public Length Diameter
		{
			get
			{
				return this.diameter;
			}
			set
			{
				// For example, 20 m is stored as 10 m and 0.001 m as 0.01 m.
				this.diameter = value.Clamp(MinLineDiameter, MaxLineDiameter);
			}
		}

		public bool IsVisible { get; set; }

		#region IEquatable

        public bool Equals(StraightLineGraphics3DConfig other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares the stored, already clamped diameter.
            return diameter.Equals(other.diameter)
                && LineColor.Equals(other.LineColor)
                && IsVisible == other.IsVisible;
        }

        internal void UpdateFrom(StraightLineGraphics3DConfig graphics3DConfig)
        {
            this.LineColor = graphics3DConfig.LineColor;
            // A new Length is built from the source value, then clamped by the setter.
            this.Diameter = new Length(graphics3DConfig.Diameter);
            this.IsVisible = graphics3DConfig.IsVisible;
        }
        #endregion
    }

	/// <summary>
	/// Holds configuration parameters for a straight line and is serializable into/out of XML.
	/// </summary>
	internal class StraightLineConfig : IEquatable<StraightLineConfig>
	{
		/// <summary>
		/// Description stays null until set or read from XML.
		/// </summary>
		public StraightLineConfig(Guid id)
		{
			this.Id = id;
			this.Name = "Straight Line";
			this.Graphics3DConfig = new StraightLineGraphics3DConfig();
			this.GraphicsConfig = new StraightLineGraphicsConfig();
		}

		/// <summary>
		/// The nested graphics objects are created fresh by this(id), so the copy does not share
		/// them with other.
		/// </summary>
		public StraightLineConfig(StraightLineConfig other)
			: this (other.Id)
		{
			this.UpdateFrom(other);
		}
		/// <summary>
		/// Copies into the existing nested graphics objects, so anyone holding them sees the new
		/// values.
		/// </summary>
		public void UpdateFrom(StraightLineConfig other)
		{
			this.Id = other.Id;
			this.Name = other.Name;
			this.Description = other.Description;
			this.FromGuid = other.FromGuid;
			this.ToGuid = other.ToGuid;

			this.Graphics3DConfig.UpdateFrom(other.Graphics3DConfig);
			this.GraphicsConfig.UpdateFrom(other.GraphicsConfig);
			this.RowVersion = other.RowVersion;
		}

		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }

		public Guid FromGuid { get; set; }
		public Guid ToGuid { get; set; }


		public bool IsUpdated
		{
			// True when RowVersion is null or empty. Setting true clears it; setting false does
			// nothing.
			get => string.IsNullOrEmpty(RowVersion);
			set
			{
				if (value)
				{
					RowVersion = string.Empty;
				}
			}
		}

		public StraightLineGraphicsConfig GraphicsConfig { get; set; }
		public StraightLineGraphics3DConfig Graphics3DConfig { get; set; }

		public string RowVersion { get; set; }

        #region XML Serialization

        public XElement ToXElement(XName name)
		{
			var element = new XElement(name,
				new XAttribute("Id", this.Id),
				new XElement("Name", this.Name),
				new XElement("Description", this.Description)
				);

			// An empty RowVersion is left out, so reading the element back gives an empty string
			// and IsUpdated true.
			if (!string.IsNullOrEmpty(this.RowVersion))
			{
				element.Add(new XAttribute("RowVersion", this.RowVersion));
			}

			element.Add(new XElement("FromGuid", this.FromGuid));
			element.Add(new XElement("ToGuid", this.ToGuid));

			element.Add(this.GraphicsConfig.ToXElement("Graphics"));
			element.Add(this.Graphics3DConfig.ToXElement("Graphics3D"));

            return element;
        }

		public void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			// A missing Name keeps the current one, while a missing Description becomes "--". Id
			// is not read from the element.
			this.Name = (string)element.Element("Name") ?? this.Name;
			this.Description = (string)element.Element("Description") ?? "--";
			this.RowVersion = (string)element.Attribute("RowVersion") ?? string.Empty;
			this.GraphicsConfig.FromXElement(element.Element("Graphics"));
			this.Graphics3DConfig.FromXElement(element.Element("Graphics3D"));

			// Missing endpoint elements give Guid.Empty.
			this.FromGuid = (Guid?)element.Element("FromGuid") ?? Guid.Empty;
			this.ToGuid = (Guid?)element.Element("ToGuid") ?? Guid.Empty;
		}
		#endregion

		/// <summary>
		/// Id and RowVersion are left out, so two configs match when their content matches.
		/// </summary>
		public bool Equals(StraightLineConfig other)
		{
			if (other is null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return this.Name == other.Name
			       && this.FromGuid.Equals(other.FromGuid)
			       && this.ToGuid.Equals(other.ToGuid)
			       && this.Description == other.Description
			       && this.GraphicsConfig.Equals(other.GraphicsConfig)
                   && this.Graphics3DConfig.Equals(other.Graphics3DConfig);
		}
	}
}
