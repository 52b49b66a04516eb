using System;
using System.Xml.Linq;

namespace ElleVo.Configuration
{
    /// <summary>
    /// Holds the age after which a reading counts as stale.
    /// </summary>
    public class OperationalParameters
    {
        private TimeSpan staleDataAge;

        /// <summary>
        /// A "stale" reading is one that has not been updated in this amount of time.
        /// This thinking is that a "good" source should provide periodic updates (every second or two)
        /// So if we haven't seen an update in this amount of time it is stale.
        /// </summary>
        private TimeSpan DefaultStaleDataAge = TimeSpan.FromSeconds(15);

        public OperationalParameters()
        {
            // Set the defaults
            this.StaleDataAge = DefaultStaleDataAge;
        }

        public OperationalParameters(XElement element) : this()
        {
            if (element == null)
            {
                return;
            }

            // A missing element keeps the default, e.g. 15 seconds; a value that is present but
            // not a valid TimeSpan throws from the cast.
            this.StaleDataAge = (TimeSpan?)element.Element("StaleDataAge") ?? this.StaleDataAge;
        }

        public XElement ToXElement(XName name)
        {
            // The TimeSpan is written in XML duration form, which the cast in the constructor
            // reads back.
            return new XElement(name,
                new XElement("StaleDataAge", this.StaleDataAge));
        }

        public TimeSpan StaleDataAge
        {
            get
            {
                return staleDataAge;
            }
            set
            {
                // Nothing is raised here; listeners learn of changes only through NotifyChanged.
                if (value != staleDataAge)
                {
                    staleDataAge = value;
                }
            }
        }

        public event EventHandler Changed;

        /// <summary>
        /// Handler exceptions are swallowed so a failing listener does not break the caller.
        /// </summary>
        public void NotifyChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch { }
            }
        }
    }
}
