/*
 * Adds identity, XML serialisation and disposal to a data sentence publisher, leaving the XML
 * format to subclasses. The Id is derived from the parent's Id and a static name, while the
 * display name and description are optional. ProcessDataSentence forwards sentences to a data
 * source built around this instance.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// This is intended to be a more generic version of the publisher just so we don't
    /// have to interface it with internal classes. Still a work-in-progress
    /// </summary>
    internal abstract class DataSentenceStrategy<T> : DataSentencePublisher<T>, IUniqueName, IXSerializable, IDisposable
        where T : DataSentence
    {
        protected DataSentenceStrategy(IUniqueName parent, string staticName, string displayName = null, string description = null)
        {
            // The parent must not be null, because its Id is read to derive this one.
            Id = GuidUtility.Create(parent.Id, staticName);
            Name = displayName;
            Description = description;
            DataSource = new DataSentenceDataSource<T>(this);
        }

        #region IUniqueName Implementation

        public Guid Id { get; }

        public string Name { get; set; }

        public string Description { get; set; }

        #endregion

        public DataSentenceDataSource<T> DataSource { get; protected set; }

        protected override void ProcessDataSentence(T dataSentence)
        {
            DataSource.PublishDataSentence(dataSentence);
        }

        #region Implementation of IDisposable

        public virtual void Dispose()
        {
            DataSource?.Dispose();
            // Nulling it makes a repeated Dispose skip the data source through the null check.
            DataSource = null;
        }

        public abstract XElement ToXElement(XName name);

        public abstract void FromXElement(XElement xElement);

        #endregion
    }
}
