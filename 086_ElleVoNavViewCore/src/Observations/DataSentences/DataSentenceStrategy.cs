/*
 * Base class for sources of data sentences. Each instance takes its Id from the parent's id plus a
 * name, and builds its DataSource at construction, passing itself. Subclasses call
 * NotifyNewDataSentence to publish a sentence, then each of its observations, through that
 * DataSource. Dispose releases the DataSource and sets it to null, so notifying must happen before
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public abstract class DataSentenceStrategy : IUniqueName, IXSerializable, IDisposable
    {
        protected DataSentenceStrategy(IUniqueName parent, string category, Type dataSentenceType)
        {
            // The category serves as both the id seed and the displayed name.
            Id = GuidUtility.Create(parent.Id, category);
            Name = category;
            DataSource = DataSourceFactory.CreateForDataSentence(this, dataSentenceType, this);
        }

        protected DataSentenceStrategy(Guid parentId, string staticName, string displayName, Type dataSentenceType)
        {
            // Only staticName feeds the id, so changing displayName does not change Id.
            Id = GuidUtility.Create(parentId, staticName);
            Name = displayName;
            DataSource = DataSourceFactory.CreateForDataSentence(this, dataSentenceType, this);
        }

        public Guid Id { get; private set; }

        public string Name { get; protected set; }

        public string Description { get; protected set; }

        public DataSource DataSource { get; protected set; }
        public abstract XElement ToXElement(XName name);

        public abstract void FromXElement(XElement xElement);
        protected void NotifyNewDataSentence(DataSentence dataSentence)
        {
            // The sentence is published before its observations, so listeners see the sentence
            // first.
            DataSource.PublishDataSentence(dataSentence);
            IList<Observation> observations = dataSentence.Observations;
            // A null observation list publishes the sentence alone.
            if (observations != null)
                foreach (Observation observation in observations)
                    DataSource.PublishObservation(observation);
        }

        public virtual void Dispose()
        {
            // After the first call DataSource is null, so a second call does nothing.
            if (DataSource != null)
            {
                DataSource.Dispose();
                DataSource = null;
            }
        }
    }
}
