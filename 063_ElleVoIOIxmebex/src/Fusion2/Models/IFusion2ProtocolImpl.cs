/*
 * Describes a JSON request and response protocol layer. Each query or update comes as a pair: a
 * void method that only sends the request, and an async method that returns a typed result and
 * takes an optional timeout. Received text enters through ProcessMessage. Init and Cleanup bracket
 * the layer's lifetime.
 */
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    internal interface IFusion2ProtocolImpl
    {
        void Init();
        void Cleanup();

        // handle a received message
        void ProcessMessage( string jsonString );

        // Sends calls and gets responses
        void GetSystem();
        /// <summary>
        /// With a null timeout, the implementation decides how long to wait.
        /// </summary>
        Task<SystemResponse> GetSystemAsync( TimeSpan? timeout = null );

        void GetVehicles();
        Task<List<Vehicle>> GetVehiclesAsync( TimeSpan? timeout = null );

        void GetVehicle( string vehicleId );
        Task<Vehicle> GetVehicleAsync( string vehicleId, TimeSpan? timeout = null );

        void GetSolution( string solutionId );
        Task<Solution> GetSolutionAsync( string solutionId, TimeSpan? timeout = null );

        void UpdateVehicleAcoustics( string vehicleId, bool isEnabled );
        Task<Vehicle> UpdateVehicleAcousticsAsync( string vehicleId, bool isEnabled, TimeSpan? timeout = null );

        /// <summary>
        /// Both periods are nullable, so a caller can pass either one alone.
        /// </summary>
        void UpdateSolution( string solutionId, TimeSpan? positionPeriod, TimeSpan? orientationPeriod );
        Task<Solution> UpdateSolutionAsync( string solutionId, TimeSpan? positionPeriod, TimeSpan? orientationPeriod, TimeSpan? timeout = null );
    }
}
