/*
 * Marks a user observation source as remote (IsLocal is false) and gives it the serialization type
 * name "RemoteUserObservationSource".
 */
using System;
namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    internal class RemoteUserObservationSource : UserObservationSource
    {
        internal const string SerializationTypeName = "RemoteUserObservationSource";
        public RemoteUserObservationSource(Guid id) : base(id)
        {
        }
        public override bool IsLocal => false;
        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }
    }
}
