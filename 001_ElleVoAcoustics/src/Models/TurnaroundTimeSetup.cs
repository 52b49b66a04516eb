/*
 * Holds one turnaround time per Compatt, keyed by its Guid. It serializes as a list of TatRef
 * elements that store the time in ticks. UpdateForNewCompatts adds a default for any Compatt that
 * is not yet listed. ConfigChanged is raised only when NotifyChanged is called; editing the
 * dictionary does not raise it.
 */
namespace ElleVo.Acoustics.Models
{
    using Common.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    public class TurnaroundTimeSetup
    {
        #region Constructor

        public TurnaroundTimeSetup()
        {
            TurnaroundTimes = new Dictionary<Guid, TimeSpan>();
        }

        public TurnaroundTimeSetup(XElement element)
        {
            TurnaroundTimes = new Dictionary<Guid, TimeSpan>();

            // A duplicate CompattId makes Dictionary.Add throw. A missing CompattId attribute
            // throws from the explicit Guid conversion.
            foreach (var tatRef in element.Elements("TatRef"))
            {
                TurnaroundTimes.Add(
                    (Guid)tatRef.Attribute("CompattId"),
                    TimeSpan.FromTicks(tatRef.GetAttributeValue<long>("Tat")));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Times are written as ticks. For example, 200 ms is written as 2000000.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            XElement root = new XElement(name);

            foreach (var pair in TurnaroundTimes)
            {
                root.Add(new XElement("TatRef",
                            new XAttribute("CompattId", pair.Key),
                            new XAttribute("Tat", pair.Value.Ticks)));
            }

            return root;
        }

        #endregion

        #region Public Properties

        public Dictionary<Guid, TimeSpan> TurnaroundTimes { get; set; }

        #endregion

        #region Public Events

        public event EventHandler<EventArgs> ConfigChanged;
        /// <summary>
        /// Exceptions thrown by handlers are swallowed, so callers of NotifyChanged never see them.
        /// </summary>
        public void NotifyChanged()
        {
            if (ConfigChanged != null) 
            {
                try
                {
                    ConfigChanged(this, EventArgs.Empty);
                } catch (Exception)
                { /*Eat the exception */ }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Existing entries keep their times, and new Compatts get 200 ms. Entries for Compatts
        /// that are absent from the list are not removed, and no change notification is raised.
        /// </summary>
        public void UpdateForNewCompatts(IEnumerable<Compatt6> compatts)
        {
            foreach(var compatt in compatts)
            {
                if(!TurnaroundTimes.ContainsKey(compatt.Id))
                {
                    TurnaroundTimes.Add(compatt.Id, TimeSpan.FromMilliseconds(200.0));
                }
            }
        }
        #endregion
    }
}
