/*
 * Describes an archive database record: its names, lifecycle state, UTC time span and connection
 * string.
 */
using System;

namespace ElleVo.DataArchive.DataModels
{
  /// <summary>
  /// Creating is pinned to 0, so the other members take 1 to 5 in declaration order; reordering
  /// them changes their numbers.
  /// </summary>
  public enum ArchiveDatabaseState
  {
    Creating = 0,
    Created,
    Active,
    Finalized,
    Archived,
    NotFound
  }

  public interface IDatabase
  {
    int Id { get; set; }
    string Name { get; set; }
    string Description { get; set; }
    string DatabaseName { get; set; }
    ArchiveDatabaseState State { get; set; }
    DateTime MinimumTimeUtc { get; set; }
    DateTime MaximumTimeUtc { get; set; }
    string ConnectionString { get; }
  }
}
