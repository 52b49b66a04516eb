using System.Collections.Generic;

namespace ElleVo.DataArchive.Models
{
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using DataArchive.DataAccess;
    using DataArchive.DataModels;

    /// <summary>
    /// Provides a way to queue large amounts of data in memory before issuing a write operation.
    /// </summary>
    /// <typeparam name="T">Type of data that will be written to the archive database.</typeparam>
    public class DataCacheWriter<T>
        where T : BaseObs
    {
        /// <summary>
        /// Access object for bulk writing to the database.
        /// </summary>
        private readonly SqlBulkWriter<T> bulkWriter;

        /// <summary>
        /// Queue that contains all the records to be written.
        /// </summary>
        private readonly ConcurrentQueue<T> queue;

        /// <summary>
        /// Temporary queue for so that output point information can be dequeued and stored for writing to the archive database.
        /// </summary>
        private readonly List<T> dequeueList;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheWriter{T}"/> class.
        /// </summary>
        /// <param name="tableName">Name of the sql table to write observations to.</param>
        public DataCacheWriter(string tableName)
        {
            this.queue = new ConcurrentQueue<T>();
            this.bulkWriter = new SqlBulkWriter<T>(tableName);
            this.dequeueList = new List<T>();
        }

        /// <summary>
        /// Add an archive observation to the queue.
        /// </summary>
        /// <param name="observation">
        /// The observation to add.
        /// </param>
        public void Add(T observation)
        {
            this.queue.Enqueue(observation);
        }

        /// <summary>
        /// Gets the number of items in the queue.
        /// </summary>
        /// <remarks>This includes points that have currently been dequeued by the <see cref="WriteDataAsync"/> method but have not been committed to the database.</remarks>
        public int Count => this.queue.Count + this.dequeueList.Count;

        /// <summary>
        /// Write the contents of the concurrent queue to the archive database.
        /// </summary>
        /// <param name="connectionString">The sql connection string for the database</param>
        /// <returns>Task for awaiting upon.</returns>
        public async Task WriteDataAsync(string connectionString)
        {
            // Dequeue observations to write to archive database.
            while (this.queue.TryDequeue(out var obs))
            {
                // If the previous bulk write threw, its items are still in this list and are
                // retried together with the new ones.
                this.dequeueList.Add(obs);
            }

            // Nothing to do here.
            if (this.dequeueList.Count == 0)
            {
                // An empty queue with nothing pending left over issues no write.
                return;
            }

            // Calls must not overlap, because this list is shared and not thread safe.
            await this.bulkWriter.WriteDataAsync(connectionString, this.dequeueList);

            // The list is cleared only after the write succeeds. A failure keeps the data for the
            // next attempt.
            this.dequeueList.Clear();
        }
    }
}
