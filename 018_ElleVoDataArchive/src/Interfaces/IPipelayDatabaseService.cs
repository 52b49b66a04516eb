/*
 * Stores and reads as-built pipeline joint data per pipeline id, marks joints rejected or not, and
 * works through a settable connection provider.
 */
using System;
using System.Collections.Generic;

using ElleVo.DataArchive.DataModels;
using ElleVo.DatabaseConnection.Models;

namespace ElleVo.DataArchive.Interfaces
{
  public interface IPipelayDatabaseService
  {
    IConnectionProvider ConnectionProvider { get; }

    void SetConnectionProvider(IConnectionProvider value);

    void SaveAsBuiltData(Guid pipelineId, PipelineJoint pipelineJoint);

    void SetDataRejected(IEnumerable<PipelineJoint> asBuildData, bool rejected);

    void RejectPreviousData(int jointId);

    /// <summary>
    /// Called without the optional arguments, it asks for non-anchored joints only and leaves
    /// rejected ones out.
    /// </summary>
    IEnumerable<PipelineJoint> GetAsBuiltData(Guid pipelineId, bool nonAnchoredOnly = true, bool includeRejected = false);
  }
}
