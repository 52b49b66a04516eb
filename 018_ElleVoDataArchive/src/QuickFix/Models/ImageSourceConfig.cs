using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.DataArchive.QuickFix.Models
{
    /// <summary>
    /// Pairs a display name with the id of an image source; a new config has an empty name and
    /// Guid.Empty.
    /// </summary>
    internal class ImageSourceConfig : IEquatable<ImageSourceConfig>
    {
        public ImageSourceConfig()
        {
            this.Name = string.Empty;
            this.ImageSourceId = Guid.Empty;
        }

        public ImageSourceConfig(ImageSourceConfig other)
        {
            this.Name = other.Name;
            this.ImageSourceId = other.ImageSourceId;
        }

        public XElement ToXElement(XName name)
        {
            XElement e = new XElement(name,
                               new XElement("Name", this.Name),
                               new XElement("ImageSourceId", this.ImageSourceId));
            return e;
        }

        /// <summary>
        /// Missing elements keep the existing values, as in FixPositionConfig.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            this.Name = (string)element.Element("Name") ?? this.Name;
            this.ImageSourceId = (Guid?)element.Element("ImageSourceId") ?? this.ImageSourceId; 
        }

        public string Name { get; set; }

        /// <summary>
        /// Derived from Name on every read, for example "Cam 1-A" gives "Cam1A"; two names that
        /// differ only in punctuation give the same template name.
        /// </summary>
        public string TemplateName => StringExtensions.RemoveNonAlphaNumericCharacters(Name);

        /// <summary>
        /// The image source id.
        /// </summary>
        public Guid ImageSourceId { get; set; }

        /// <summary>
        /// Compares this <see cref="ImageSourceConfig"/> instance to another <see cref="ImageSourceConfig"/>
        /// instance for value equality and returns a value indicating if they are equal.
        /// </summary>
        /// <param name="other">The <see cref="ImageSourceConfig"/> instance to be compared.</param>
        /// <returns><c>true</c> if the two <see cref="ImageSourceConfig"/> instances are value equal,
        /// <c>false</c> otherwise.</returns>
        public bool Equals(ImageSourceConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // TemplateName is not compared because it follows from Name.
            return this.Name == other.Name &&
                    this.ImageSourceId.Equals(other.ImageSourceId);
        }
    }
}
