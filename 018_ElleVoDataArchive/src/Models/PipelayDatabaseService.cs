/*
 * Stores and queries pipelay as-built joint records in a project database. Every method first
 * returns, or returns null, when no connection provider has been set. Each opens its own
 * short-lived ProjectContext from that provider and Config.ProjectName, catches any exception and
 * writes only its message to Trace. Callers therefore never see an exception: a failed write
 * leaves nothing but the trace, and GetAsBuiltData returns null, the same as when no pipelay
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ElleVo.Common;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;

namespace ElleVo.DataArchive.Models
{
    public class PipelayDatabaseService : IPipelayDatabaseService
    {
        public IConnectionProvider ConnectionProvider { get; private set; }

        public void SetConnectionProvider(IConnectionProvider value)
        {
            ConnectionProvider = value;
        }

        public void SaveAsBuiltData(Guid pipelineId, PipelineJoint pipelineJoint)
        {
            if (ConnectionProvider == null)
                return;

            try
            {
                using (var db = ProjectContext.Create(ConnectionProvider, Config.ProjectName))
                {
                    // Only a pipelay whose Rejected is null or false counts; if the pipeline has
                    // only rejected ones, a new pipelay is created for it.
                    var pipelay = db.Pipelays.FirstOrDefault(p => p.PipelineId == pipelineId && (!p.Rejected.HasValue || p.Rejected.Value == false));
                    if (pipelay == null)
                    {
                        pipelay = new Pipelay {PipelineId = pipelineId};
                        db.Pipelays.Add(pipelay);
                        // Saved at once so that pipelay.Id is set from the database before the
                        // joint refers to it.
                        db.SaveChanges();
                    }

                    // This writes into the caller's object, so the passed joint carries the
                    // pipelay id afterwards.
                    pipelineJoint.PipelayId = pipelay.Id;
                    // The upsert key is pipelay plus JointId among non-rejected rows; a match is
                    // updated in place, so its Id, PipelayId and JointId are kept.
                    var existingPipelineJoint = db.PipelineJoints.FirstOrDefault(j => j.PipelayId == pipelay.Id && j.JointId == pipelineJoint.JointId && (!j.Rejected.HasValue || j.Rejected.Value == false));
	                if (existingPipelineJoint == null)
	                {
		                db.PipelineJoints.Add(pipelineJoint);
	                }
	                else
	                {
		                existingPipelineJoint.UtcTime = pipelineJoint.UtcTime;
		                existingPipelineJoint.State = pipelineJoint.State;
		                existingPipelineJoint.Rejected = pipelineJoint.Rejected;
		                existingPipelineJoint.JointPositionType = pipelineJoint.JointPositionType;
		                existingPipelineJoint.JointLength = pipelineJoint.JointLength;
		                existingPipelineJoint.Easting = pipelineJoint.Easting;
		                existingPipelineJoint.Northing = pipelineJoint.Northing;
		                existingPipelineJoint.Height = pipelineJoint.Height;
		                existingPipelineJoint.DistanceDownLine = pipelineJoint.DistanceDownLine;
		                existingPipelineJoint.DistanceOffLine = pipelineJoint.DistanceOffLine;
		                existingPipelineJoint.Payout = pipelineJoint.Payout;
		                existingPipelineJoint.PayoutCMinusO = pipelineJoint.PayoutCMinusO;
		                existingPipelineJoint.PayoutCarryForward = pipelineJoint.PayoutCarryForward;
		                existingPipelineJoint.Anchored = pipelineJoint.Anchored;
	                }
	                db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        public void SetDataRejected(IEnumerable<PipelineJoint> asBuildData, bool rejected)
        {
            if (ConnectionProvider == null)
                return;

            try
            {
                using (var db = ProjectContext.Create(ConnectionProvider, Config.ProjectName))
                {
	                foreach (var pipelineJoint in asBuildData)
	                {
		                // Joints are matched by primary key Id; ones no longer in the database are
		                // skipped, and all changes go out in the single SaveChanges below.
		                var existingPipelineJoint = db.PipelineJoints.FirstOrDefault(j => j.Id == pipelineJoint.Id);
		                if (existingPipelineJoint != null)
		                {
			                existingPipelineJoint.Rejected = rejected;
		                }
	                }
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }
		
        public void RejectPreviousData(int jointId)
        {
            if (ConnectionProvider == null)
                return;

            try
            {
                using (var db = ProjectContext.Create(ConnectionProvider, Config.ProjectName))
                {
                    // Filters on JointId only, so matching joints under every pipelay, not just
                    // one, are marked rejected.
                    var previousPipelineJoints = db.PipelineJoints.Where(j => j.JointId == jointId);
                    foreach (var previous in previousPipelineJoints)
                        previous.Rejected = true;
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// With the defaults, returns only non-anchored, non-rejected joints of the pipeline's
        /// current non-rejected pipelay; null also means no such pipelay or an error.
        /// </summary>
        public IEnumerable<PipelineJoint> GetAsBuiltData(Guid pipelineId, bool nonAnchoredOnly = true, bool includeRejected = false)
        {
            if (ConnectionProvider == null)
                return null;

            try
            {
                using (var db = ProjectContext.Create(ConnectionProvider, Config.ProjectName))
                {
                    var pipelay = db.Pipelays.FirstOrDefault(p => p.PipelineId == pipelineId && (!p.Rejected.HasValue || p.Rejected.Value == false));
                    if (pipelay == null)
                        return null;
                    // AsNoTracking leaves the returned joints detached from the context; the
                    // optional filters compose onto the same query, which runs once at ToList
                    // before the context is disposed.
                    var pipelineJoints = db.PipelineJoints.AsNoTracking().Where(j => j.PipelayId == pipelay.Id);
                    if (nonAnchoredOnly)
                        pipelineJoints = pipelineJoints.Where(j => j.Anchored == false);
                    if (!includeRejected)
                        pipelineJoints = pipelineJoints.Where(j => !j.Rejected.HasValue || j.Rejected.Value == false);
                    return pipelineJoints.ToList();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
            return null;
        }
    }
}
