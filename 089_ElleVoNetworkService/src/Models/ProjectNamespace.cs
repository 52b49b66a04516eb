/*
 * String constants that name the key segments for projects, project ids, stations, station ids and
 * the active set; because they are const, their values are compiled into callers.
 */
using ElleVo.NetworkService.DataLinks.Models;

using Newtonsoft.Json;

namespace ElleVo.NetworkService.Models
{
    public static class ProjectNamespace
    {
        public const string ProjectsKey = "projects";
        public const string ProjectsIdKey = "projectId";
        public const string StationsKey = "stations";
        public const string StationIdKey = "stationId";
        public const string ActiveStationsKey = "active";
    }
}
