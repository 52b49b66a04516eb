using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Runtime.Serialization;
using ElleVo.Common;
using ElleVo.Waypoints;


namespace ElleVo.NetworkServices.NavView
{
        #region "WaypointService DataContract and Service Contract"
        /// <summary>
        /// Empty namespace and the name "Waypoint" fix the wire element names, so renaming the
        /// class or namespace leaves the contract unchanged, while renaming a member breaks
        /// existing clients.
        /// </summary>
        [DataContract(Name = "Waypoint", Namespace = "")]
        public class WaypointDTO
        {
            [DataMember]
            public Guid Id { get; set; }
            [DataMember]
            public string Name { get; set; }
            [DataMember]
            public string Description { get; set; }
            [DataMember]
            public bool IsActive { get; set; }

            [DataMember]
            public string Owner { get; set; }
            [DataMember]
            public string OwnerRole { get; set; }
            /// <summary>
            /// Carried as an opaque string and returned by updates and summaries, so clients can
            /// compare it to spot a changed waypoint without fetching the whole record.
            /// </summary>
            [DataMember]
            public string RowVersion { get; set; }

            /// <summary>
            /// Position values are plain doubles with no range checks in the contract, so bounds
            /// are up to the service side.
            /// </summary>
            [DataMember]
            public double Latitude { get; set; }
            [DataMember]
            public double Longitude { get; set; }
            [DataMember]
            public double Elevation { get; set; }

            [DataMember]
            public string Category { get; set; }
            [DataMember]
            public string Color { get; set; }

            /// <summary>
            /// Separate 2D and 3D visuals; either may be null on the wire, and consumers must allow
            /// for that.
            /// </summary>
            [DataMember]
            public VisualDTO Visual2D { get; set; }
            [DataMember]
            public VisualDTO Visual3D { get; set; }
        }

        // SUMMARY DTOs
        [DataContract(Name = "WaypointSummary", Namespace = "")]
        public class WaypointSummaryDTO
        {
            /// <summary>
            /// The summary carries only identity and row version, keeping a change poll cheap
            /// compared with the full list.
            /// </summary>
            [DataMember]
            public Guid Id { get; set; }

            [DataMember]
            public string RowVersion { get; set; }
        }

        //
        // NOTES: All faults to be exchanged need a DataContract.  We can attach custom messages in the fault
        // response.
        //
        [DataContract]
        public class WaypointFault
        {
            /// <summary>
            /// A public field rather than a property, serialized because it is marked DataMember.
            /// </summary>
            [DataMember]
            public string FaultMessage;

            /// <summary>
            /// There is no parameterless constructor; the DataContract serializer does not need one
            /// to rebuild this type.
            /// </summary>
            public WaypointFault(string msg)
            {
                FaultMessage = msg;
            }
        }

        //
        // NOTES: This is the exception we can catch on the client end (if needed) where the service has thrown a 
        // FaultException<WaypointDeletedFault>.  It's a placeholder for those times we think we want to process these
        // faults differently than standard exceptions.
        //
        [DataContract]

        public class WaypointDeletedFault
        {
            /// <summary>
            /// Carries no data, so the fault type alone tells clients the waypoint was deleted.
            /// </summary>
            public WaypointDeletedFault()
            {
            }

        }

        //
        // NOTES: This is the data object service contract.  It defines the client accessible methods
        // and faults which can be generated from the service.  Specifying fault contracts is optional.
        //
        [ServiceContract]
        public interface IWaypointService
        {
            // Add Waypoint
            [OperationContract]
            [FaultContract(typeof(WaypointFault))]
            [FaultContract(typeof(WaypointDeletedFault))]
            string AddWaypoint(WaypointDTO item);

            // Update Waypoint
            [OperationContract]
            [FaultContract(typeof(WaypointFault))]
            string UpdateWaypoint(WaypointDTO item);

            // Remove Waypoint
            [OperationContract]
            [FaultContract(typeof(WaypointFault))]
            void RemoveWaypoint(Guid vehicleId);

            // Get All the Waypoints
            [OperationContract]
            List<WaypointDTO> GetAllWaypoints();

            // Get the Waypoints summary
            [OperationContract]
            List<WaypointSummaryDTO> GetWaypointsSummary();

            /// <summary>
            /// Declares WaypointFault, so a lookup failure can reach the client as a typed fault
            /// rather than a general one.
            /// </summary>
            [OperationContract]
            [FaultContract(typeof(WaypointFault))]
            WaypointDTO GetWaypoint(Guid id);
        }

        #endregion
}
