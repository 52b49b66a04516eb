using System;
using System.Collections.Generic;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Models
{
    /// <summary>
    /// Interface for a Tide Provider
    /// </summary>
    public interface ITideProvider : IHaveTideDataService
    {
        /// <summary>
        /// The data has been loaded from the file
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Event fired when the stations change
        /// </summary>
        event EventHandler<EventArgs> TideStationsChanged;
        /// <summary>
        /// Event fired when the provider has loaded all of the stations
        /// </summary>
        event EventHandler Loaded;

        /// <summary>
        /// Event fired when all of the stations are unloaded
        /// </summary>
        event EventHandler Unloaded;

        /// <summary>
        /// Get tide for a specific station
        /// </summary>
        /// <param name="tideStationId">TideStationID (Primary Key) of the station</param>
        /// <param name="time">Universal UTC Time</param>
        /// <param name="timeInterpMethod">The method used to interpolate for time</param>
        /// <remarks>This avoids the geographic interpolation step</remarks>
        Length GetTide(int tideStationId, DateTime time, TimeSearchMethod timeInterpMethod);
        /// <summary>
        /// Gets a tide at a given time and location
        /// </summary>
        /// <param name="time">UTC Time to interpolate for</param>
        /// <param name="timeInterpMethod">Method for interpolation in time</param>
        /// <param name="queryLocation">the location to interpolate for</param>
        /// <param name="geographicInterpMethod">Geographic Interpolation Method</param>
        /// <param name="searchType">the tide stations to search</param>
        /// <param name="searchRadius">the search radius of the interpolation</param>
        /// <param name="power">power parameter for IDW</param>
        Length GetTide(DateTime time, TimeSearchMethod timeInterpMethod, Geographic2D queryLocation, GeographicInterpolationMethod geographicInterpMethod, TideStationType searchType, Length searchRadius, int power = 0);

        /// <summary>
        /// Searches by predicted or observed stations within the radius, unlike GetTide, which
        /// takes a TideStationType.
        /// </summary>
        TideStation ClosestStation(TideStationSearch searchType, Geographic2D geographic2D, Length searchRadius, GeographicInterpolationMethod geographicInterp);

        /// <summary>
        /// Get a list of all the tide stations
        /// </summary>
        /// <returns></returns>
        List<TideStation> GetStations();

        /// <summary>
        /// Get a list of all of the tide stations without data 
        /// </summary>
        /// <returns></returns>
        List<TideStation> GetStationsWithoutData();
    }
}
