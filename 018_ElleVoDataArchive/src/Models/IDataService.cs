using System;

namespace ElleVo.DataArchive.Models
{
  /// <summary>
  /// This interface provides events to notify observers about various states as the archive data service
  /// writes data to the database.
  /// </summary>
  public interface IDataService
  {
    /// <summary>
    /// Called when an error occurs writing to database or querying the database
    /// </summary>
    event EventHandler<Common.Events.EventArgs<AggregateException>> WriteError;

    /// <summary>
    /// Called if data is successfully written to the database after an error had occurred in a pervious write
    /// </summary>
    event EventHandler ErrorCleared;

    /// <summary>
    /// Called each time a batch of observations has been successfully written to the database
    /// </summary>
    event EventHandler<EventArgs> DataWrittenToDatabase;

    /// <summary>
    /// Event called when the database size is updated. Data service polls the database periodically.
    /// </summary>
    event EventHandler DatabaseSizeQueried;
  }
}
