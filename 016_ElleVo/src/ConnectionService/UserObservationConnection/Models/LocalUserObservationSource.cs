/*
 * Marks a user observation source as local (IsLocal is true) and gives it the serialization type
 * name "UserObservationSource", distinct from the name RemoteUserObservationSource returns.
 */
using System;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.NavViewCore.Observations;
namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    internal class LocalUserObservationSource : UserObservationSource
    {
        internal const string SerializationTypeName = "UserObservationSource";
        public LocalUserObservationSource(Guid id) : base(id)
        {
        }
        public override bool IsLocal => true;
        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }
    }
}
