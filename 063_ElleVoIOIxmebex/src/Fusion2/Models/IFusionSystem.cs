/*
 * Defines the model of one fusion system. It saves and loads itself as XML, exposes its vehicles
 * and raises Changed. It takes in data through Update methods that use the same SystemResponse,
 * Vehicle and Solution types that the protocol requests return.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    internal interface IFusionSystem
    {
        XElement ToXElement( XName name );
        void FromXElement( XElement element );

        string DisplayName { get; }
        DataSource DataSource { get; }

        List<FusionVehicle> Vehicles { get; }

        event EventHandler Changed;

        void Init();
        void Cleanup();

        FusionSystemConfig GetFusionSystemConfig();
        void SetFusionSystemConfig( FusionSystemConfig config );

        void DownloadFusionConfiguration();

        void UpdateSystem( SystemResponse systemResponse );
        void UpdateVehicles( List<Vehicle> vehicles );
        void UpdateVehicle( Vehicle vehicle );
        void UpdateSolution( string vehicleId, Solution solution );

        /// <summary>
        /// Position and orientation updates are addressed by both vehicle id and solution id.
        /// </summary>
        void UpdatePosition( string vehicleId, string solutionId, Position position );
        void UpdateOrientation( string vehicleId, string solutionId, Orientation orientation );

    }
}
