/*
 * Builds readable text for XML elements: a display name from the local name plus the Type and Name
 * values, a comma-joined ancestor path that omits Root elements, and a depth-first list of lines
 * showing each element's attributes and leaf value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.DataArchive.Models
{
    internal static class XLinqExtensions
    {
        /// <summary>
        /// Example: &lt;Channel Type="Analog"&gt;&lt;Name&gt;Ch1&lt;/Name&gt;&lt;/Channel&gt; gives
        /// "Channel,Analog,Ch1". A Name attribute wins over a Name child element.
        /// </summary>
        public static string GetDisplayName(this XElement element)
        {
            var displayName = element.Name.LocalName;

            var type = element.Attribute("Type");
            if (type != null)
            {
                displayName += "," + type.Value;
            }

            var name = element.Attribute("Name");
            if (name != null)
            {
                displayName += "," + name.Value;
            }
            else
            {
                var nameElement = element.Element("Name");
                if (nameElement != null)
                {
                    displayName += "," + nameElement.Value;
                }
            }

            return displayName;
        }

        public static string GetDisplayPath(this XElement element)
        {
            // Ancestors come innermost first, so they are reversed. Example: Item in <Root><Group
            // Name="A"><Item/></Group></Root> gives ",Group,A,Item", keeping the leading comma.
            var trimmedPath = string.Join(string.Empty,
                element.AncestorsAndSelf()
                    .Select(e => e.Name == "Root" ? string.Empty : "," + GetDisplayName(e)).Reverse());

            // Double quotes, semicolons and apostrophes are stripped from the whole path.
            foreach (var badChar in new[] {"\"", ";", "'"})
            {
                trimmedPath = trimmedPath.Replace(badChar, string.Empty);
            }

            return trimmedPath;
        }

        /// <summary>
        /// Returns one line per element in document order: the path, then the attributes as "name =
        /// value" separated by ", ", each value passed through Truncate with truncateLength.
        /// </summary>
        public static IList<string> ListValues(this XElement element, int truncateLength)
        {
            var values = new List<string>();

            var line = new System.Text.StringBuilder(GetDisplayPath(element));
            line.Append(" ");

            if (element.HasAttributes)
            {
                var hasAttributes = false;
                foreach (var attribute in element.Attributes())
                {
                    if (hasAttributes)
                    {
                        line.AppendFormat(", ");
                    }

                    line.AppendFormat("{0} = {1}", attribute.Name, attribute.Value.Truncate(truncateLength, true));
                    hasAttributes = true;
                }
            }

            if (!element.HasElements)
            {
                if (element.Value != string.Empty)
                {
                    // Example: <Gain>5</Gain> directly under Root gives ",Gain = 5".
                    line.AppendFormat("= {0}", element.Value.Truncate(truncateLength, true));
                }

                values.Add(line.ToString());
            }
            else
            {
                // An element with children gets a line without its text, followed by the lines of
                // each child.
                values.Add(line.ToString());
                foreach (var childElement in element.Elements())
                {
                    values.AddRange(childElement.ListValues(truncateLength));
                }
            }

            return values;
        }
    }
}
