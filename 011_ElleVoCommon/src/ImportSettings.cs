/*
 * Holds one text-import configuration: the ordered field definitions plus the delimiter, culture,
 * header-row count and line-prefix filter that ImportHelpers reads when splitting and parsing
 * lines. The settings round-trip through XML: ToXElement writes attributes and child elements that
 * FromXElement reads back. SaveToFile and LoadFromFile wrap both with XDocumentHelper under an
 * ImportSettings root element. Changing SelectedFieldDefinitionType converts every definition in
 * place through FieldDefinitionFactory, and both that conversion and a load raise the Changed
 * event. Static catalogs pair FieldType values with display names for building definitions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;

namespace ElleVo.Common
{
    /// <summary>
    /// The Import Settings class for the off line converter application.
    /// </summary>
    public class ImportSettings
    {
        /// <summary>
        /// All field definitions
        /// </summary>
        public List<FieldDefinition> FieldDefinitions
        {
            // FromXElement swaps in a new list, while SetFieldDefinitionType and the Add, Clear
            // and Remove methods change the current list object. A reference to the list held
            // elsewhere therefore stays current only until the next load. List order is column
            // order for delimited parsing.
            get;
            set;
        }


        /// <summary>
        /// Delimiter for textfile
        /// </summary>
        public Delimiter Delimiter
        {
            // GetDelimeterChar reads this together with CustomDelimiter. Space, and any value not
            // mapped there, gives a space.
            get;
            set;
        }


        /// <summary>
        /// Culture for conversion
        /// </summary>
        public CultureInfo CultureInfo
        {
            // FromXElement copies this onto each definition as it loads it. Setting it later does
            // not update definitions already in the list.
            get;
            set;
        }



        public static IEnumerable<Delimiter> DelimiterOptions
        {
            // A new iterator is made on each enumeration. Custom is the choice under which
            // CustomDelimiter takes effect.
            get
            {
                yield return Common.Delimiter.Comma;
                yield return Common.Delimiter.Space;
                yield return Common.Delimiter.Tab;
                yield return Common.Delimiter.Custom;
            }
        }

        /// <summary>
        /// Queries the runtime's culture list on every access rather than caching it.
        /// </summary>
        public static IEnumerable<CultureInfo> AvailableCultures => CultureInfo.GetCultures(CultureTypes.AllCultures);

        /// <summary>
        /// Holds the enum's default value until the constructor assigns Delimited through the
        /// property.
        /// </summary>
        private FieldDefinitionType selectedFieldDefinitionType;

        public ImportSettings()
        {
            // The list is created before SelectedFieldDefinitionType is set, because the setter
            // converts every entry of FieldDefinitions when the value changes.
            this.FieldDefinitions = new List<FieldDefinition>();
            this.Delimiter = Common.Delimiter.Comma;
            this.SelectedFieldDefinitionType = FieldDefinitionType.Delimited;
            this.CustomDelimiter = string.Empty;
            this.CultureInfo = CultureInfo.InvariantCulture;
            this.Name = "<No Name>";
            this.HasLinePrefix = false;
            this.LinePrefix = string.Empty;
            this.HeaderRowCount = 0;
        }


        public ImportSettings(XElement element) : this()
        {
            // this() applies the defaults first. Where FromXElement keeps the current value for a
            // missing element, as for HeaderRowCount and LinePrefix, the constructor values
            // remain.
            FromXElement(element);
        }


        /// <summary>
        /// Converts settings to Xml Element
        /// </summary>
        /// <returns>Xml Element</returns>
        public virtual XElement ToXElement(XName xName)
        {
            // Attribute and element names here must match the ones read in FromXElement. The
            // prefix settings are stored as the HasLineHeader and LineHeader elements, not under
            // the property names.
            XElement element = new XElement(xName,
                new XAttribute("Name", this.Name),
                new XAttribute("Delimiter", this.Delimiter),
                new XAttribute("CustomDelimiter", this.CustomDelimiter),
                new XAttribute("FieldDefinitionType", this.SelectedFieldDefinitionType),
                new XAttribute("CultureInfo", this.CultureInfo.Name));

            element.Add(new XElement("HasLineHeader", this.HasLinePrefix));
            element.Add(new XElement("HeaderRowCount", this.HeaderRowCount));
            element.Add(new XElement("LineHeader", this.LinePrefix));

            // Each definition writes itself as a FieldDefinition element in list order, and
            // FromXElement reads the elements back in document order.
            foreach (FieldDefinition fd in this.FieldDefinitions)
            {
                element.Add(fd.ToXElement("FieldDefinition"));
            }

            return element;
        }

        /// <summary>
        /// Saves Import Settings to filename
        /// </summary>
        /// <param name="fileName">file name</param>
        public virtual void SaveToFile(string fileName)
        {
            try
            {
                // Any failure is written to the trace and not rethrown, so callers get no sign
                // that the save failed.
                XDocumentHelper.SaveDocument(fileName, new XComment("dorneTia Custom File Import Settings"), this.ToXElement("ImportSettings"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to save import settings\n" + ex.Message);
            }
        }

        /// <summary>
        /// Loads Import Settings from filename
        /// </summary>
        /// <param name="fileName">filename</param>
        public virtual void LoadFromFile(string fileName)
        {
            try
            {
                // FromXElement is passed as the callback, so loading fills this same instance, and
                // the root name matches the one SaveToFile writes. A failure is only traced, and
                // any settings applied before it remain.
                XDocumentHelper.LoadDocument(fileName, "ImportSettings", FromXElement);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to load import settings\n" + ex.Message);
            }
        }
        /// <summary>
        /// Load Import Settings from xelementt
        /// </summary>
        /// <param name="element">xelement</param>
        public virtual void FromXElement(XElement element)
        {
            // A null element leaves every setting unchanged and raises no Changed event.
            if (element == null)
                return;


            Delimiter = element.GetAttributeValue<Delimiter>("Delimiter");

            try
            {
                // A missing CultureInfo attribute falls back to the current culture's name. If
                // CreateSpecificCulture throws, the exception is discarded and the previous
                // culture stays.
                CultureInfo = CultureInfo.CreateSpecificCulture(element.GetAttributeValue<string>("CultureInfo", CultureInfo.CurrentCulture.Name));
            }
            catch (Exception)
            {

            }


            // A new list replaces the old one before any definition is read, so definitions from
            // the constructor or an earlier load are discarded.
            FieldDefinitions = new List<FieldDefinition>();

            XAttribute customAttribute = element.Attribute("CustomDelimiter");
            // Missing attributes reset CustomDelimiter and Name to their constructor defaults,
            // unlike HeaderRowCount and LinePrefix below, which keep their current values.
            CustomDelimiter = customAttribute != null ? customAttribute.Value : String.Empty;

            XAttribute attribute = element.Attribute("Name");
            Name = attribute != null ? attribute.Value : "<No Name>";

            // A missing HasLineHeader element means false. Element text that XElement's bool
            // conversion cannot parse throws from the cast, and this method does not catch it.
            HasLinePrefix = (bool?)element.Element("HasLineHeader") ?? false;

            // A missing element keeps the current count, which is 0 right after the constructor.
            HeaderRowCount = (int?)element.Element("HeaderRowCount") ?? HeaderRowCount;

            XElement lineHeaderElement = element.Element("LineHeader");
            if (lineHeaderElement != null)
                LinePrefix = lineHeaderElement.Value;


            // The type is set while FieldDefinitions is still empty, so the setter has nothing to
            // convert. If the type does change, the setter still raises Changed once before the
            // final NotifyChanged below.
            SelectedFieldDefinitionType = element.GetAttributeValue("FieldDefinitionType", FieldDefinitionType.Delimited);
            foreach (XElement fieldDefinitionElement in element.Elements("FieldDefinition"))
            {
                // Each element is built directly as the selected type, and the culture loaded
                // above is copied onto it.
                FieldDefinition fd = FieldDefinitionFactory.CreateFromType(this.SelectedFieldDefinitionType, fieldDefinitionElement);
                fd.CultureInfo = this.CultureInfo;
                FieldDefinitions.Add(fd);
            }

            // This is raised after every setting and definition is in place, so handlers see the
            // complete loaded state.
            NotifyChanged();
        }

        /// <summary>
        /// Type of field definitions for import settings
        /// </summary>
        public FieldDefinitionType SelectedFieldDefinitionType
        {
            get { return selectedFieldDefinitionType; }
            set
            {
                // The equality check means that assigning the current value does nothing: no
                // conversion and no Changed event.
                if (selectedFieldDefinitionType != value)
                {
                    selectedFieldDefinitionType = value;
                    this.SetFieldDefinitionType(value);
                }
            }
        }

        /// <summary>
        /// Custom delimiter
        /// </summary>
        public string CustomDelimiter
        {
            get;
            set;
        }

        /// <summary>
        /// Field Import setting name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Line header used to determine if a line should be imported
        /// </summary>
        public string LinePrefix
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if a line header should be used
        /// </summary>
        public bool HasLinePrefix
        {
            get;
            set;
        }


        /// <summary>
        /// Number of header rows
        /// </summary>
        public int HeaderRowCount
        {
            get;
            set;
        }


        /// <summary>
        /// Available types
        /// </summary>
        public IEnumerable<FieldDefinitionDataType> Types
        {
            // The constructor leaves this null; WithDefaultTypes fills it.
            get;
            set;
        }



        /// <summary>
        /// Sets the field definition type for all field definitions
        /// </summary>
        /// <param name="newType">field definition type</param>
        public void SetFieldDefinitionType(FieldDefinitionType newType)
        {
            // The converted definitions are collected first because CreateFromOther reads each old
            // definition. Clearing the list before that would leave nothing to convert.
            List<FieldDefinition> newFieldDefinitions = new List<FieldDefinition>();

            foreach (FieldDefinition fd in FieldDefinitions)
            {
                newFieldDefinitions.Add(FieldDefinitionFactory.CreateFromOther(newType, fd));
            }

            // The same list object is cleared and refilled, so code holding a reference to
            // FieldDefinitions sees the converted definitions.
            FieldDefinitions.Clear();

            foreach (FieldDefinition fd in newFieldDefinitions)
            {
                FieldDefinitions.Add(fd);
            }

            NotifyChanged();
        }

        /// <summary>
        /// Adds a field definition
        /// </summary>
        /// <param name="fd">fieldd definition</param>
        public void AddFieldDefinition(FieldDefinition fd)
        {
            // The definition is appended at the end, so in delimited parsing it reads the column
            // after all current ones.
            this.FieldDefinitions.Add(fd);
        }

        /// <summary>
        /// Clears current field definitions
        /// </summary>
        public void ClearFieldDefinitions()
        {
            // The check guards against a null list, which the public setter allows. The list
            // object is kept and only emptied.
            if (this.FieldDefinitions != null)
            {
                this.FieldDefinitions.Clear();
            }
        }

        /// <summary>
        /// Removes the last field definition
        /// </summary>
        public void RemoveLastFieldDefinition()
        {
            // The Any check makes this do nothing on an empty list, where Last would throw.
            if (this.FieldDefinitions.Any())
            {
                FieldDefinition last = this.FieldDefinitions.Last();
                this.FieldDefinitions.Remove(last);
            }
        }

        /// <summary>
        /// Removes a field definition
        /// </summary>
        /// <param name="fd">field definition</param>
        public void RemoveFieldDefinition(FieldDefinition fd)
        {
            if (this.FieldDefinitions.Any())
            {
                // List.Remove uses Equals and removes only the first match. A definition that is
                // not in the list leaves it unchanged.
                this.FieldDefinitions.Remove(fd);
            }
        }


        /// <summary>
        /// Gets the delimting character specified by the import setting
        /// </summary>
        /// <returns>delimting character</returns>
        public char GetDelimeterChar()
        {
            // The rules are those of ImportHelpers.GetDelimeterChar: only the first character of
            // CustomDelimiter counts, and a space is returned when nothing else applies.
            return ImportHelpers.GetDelimeterChar(this.Delimiter, this.CustomDelimiter);
        }

        /// <summary>
        /// FromXElement and SetFieldDefinitionType raise this. The Add, Clear and Remove methods
        /// and the plain property setters do not.
        /// </summary>
        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// Notifies that the import settings 
        /// have been chnaged
        /// </summary>
        public void NotifyChanged()
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the check and the call cannot leave it null.
            EventHandler<EventArgs> handler = this.Changed;
            if (handler != null)
            {
                // An exception from a handler is swallowed. In a multicast delegate, that
                // exception also stops the handlers after it from running for this notification.
                try
                {
                    handler(this, new EventArgs());
                }
                catch
                {
                }
            }
        }



        public static FieldDefinitionDataType[] GetDefaultTypes()
        {
            // A new array is built on each call, so callers can change the entries without
            // affecting later calls. It holds 46 entries, each pairing a FieldType with its
            // display name.
            return new[]
                   {
                        new FieldDefinitionDataType()
                        {
                            FieldType = FieldType.Time,
                            Name = "Time"
                        },
                        new FieldDefinitionDataType()
                        {
                            FieldType = FieldType.Date,
                            Name = "Date"
                        },
                        new FieldDefinitionDataType()
                        {
                            FieldType = FieldType.DateTime,
                            Name = "Date/Time"
                        },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Name,
                          Name = "Name"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Description,
                          Name = "Description"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Category,
                          Name = "Category"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Easting,
                          Name = "Easting"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Northing,
                          Name = "Northing"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Latitude,
                          Name = "Latitude"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Longitude,
                          Name = "Longitude"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.SigmaY,
                          Name = "Sigma Y"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.SigmaX,
                          Name = "Sigma X"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Distance,
                          Name = "Distance"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Elevation,
                          Name = "Elevation"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Heave,
                          Name = "Heave"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Depth,
                          Name = "Depth"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Pitch,
                          Name = "Pitch"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Roll,
                          Name = "Roll"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Heading,
                          Name = "Heading"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Angle,
                          Name = "Angle"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Pressure,
                          Name = "Pressure"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Density,
                          Name = "Density"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Conductivity,
                          Name = "Conductivity"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Salinity,
                          Name = "Salinity"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Temperature,
                          Name = "Temperature"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Unknown,
                          Name = "Unknown"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Speed,
                          Name = "Speed"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.SoundVelocity,
                          Name = "Sound Velocity"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Force,
                          Name = "Force"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.LinearVelocityX,
                          Name = "Linear Velocity X"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.LinearVelocityY,
                          Name = "Linear Velocity Y"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.LinearVelocityZ,
                          Name = "Linear Velocity Z"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.LinearAccelerationX,
                          Name = "Linear Acceleration X"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.LinearAccelerationY,
                          Name = "Linear Acceleration Y"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.LinearAccelerationZ,
                          Name = "Linear Acceleration Z"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.AngularVelocityX,
                          Name = "Angular Velocity X"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.AngularVelocityY,
                          Name = "Angular Velocity Y"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.AngularVelocityZ,
                          Name = "Angular Velocity Z"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.AngularAccelerationX,
                          Name = "Angular Acceleration X"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.AngularAccelerationY,
                          Name = "Angular Acceleration Y"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.AngularAccelerationZ,
                          Name = "Angular Acceleration Z"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Double,
                          Name = "Decimal Number"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Int,
                          Name = "Integer"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Text,
                          Name = "Text"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Boolean,
                          Name = "Boolean"
                      },
                      new FieldDefinitionDataType()
                      {
                          FieldType = FieldType.Empty,
                          Name = "Empty"
                      }
                  };
        }


        public static FieldDefinitionDataType[] GetSimpleTypes()
        {
            // This is the 26-entry subset of GetDefaultTypes. It leaves out Easting, Northing,
            // Latitude, Longitude, Sigma X and Y, Pitch, Roll, and the linear and angular velocity
            // and acceleration entries. The entries that remain keep the same names and relative
            // order.
            return new[]
                   {
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Time,
                           Name = "Time"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Date,
                           Name = "Date"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.DateTime,
                           Name = "Date/Time"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Name,
                           Name = "Name"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Description,
                           Name = "Description"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Category,
                           Name = "Category"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Distance,
                           Name = "Distance"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Elevation,
                           Name = "Elevation"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Heave,
                           Name = "Heave"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Depth,
                           Name = "Depth"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Heading,
                           Name = "Heading"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Angle,
                           Name = "Angle"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Pressure,
                           Name = "Pressure"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Density,
                           Name = "Density"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Conductivity,
                           Name = "Conductivity"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Salinity,
                           Name = "Salinity"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Temperature,
                           Name = "Temperature"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Unknown,
                           Name = "Unknown"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Speed,
                           Name = "Speed"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.SoundVelocity,
                           Name = "Sound Velocity"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Force,
                           Name = "Force"
                       },

                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Double,
                           Name = "Decimal Number"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Int,
                           Name = "Integer"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Text,
                           Name = "Text"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Boolean,
                           Name = "Boolean"
                       },
                       new FieldDefinitionDataType()
                       {
                           FieldType = FieldType.Empty,
                           Name = "Empty"
                       }
                   };
        }

        public ImportSettings WithDefaultTypes()
        {
            // The method returns the same instance, so it can follow the constructor in one
            // expression, as in new ImportSettings().WithDefaultTypes().
            this.Types = GetDefaultTypes();
            return this;
        }
    }
}
