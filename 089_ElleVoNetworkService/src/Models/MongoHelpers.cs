/*
 * Builds a per-project MongoDB database name from the configured project name and a caller-given
 * suffix.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;

namespace ElleVo.NetworkService.Models
{
    public static class MongoHelpers
    {
        static readonly char[] IllegalCharacters = { '\\', '/', '.', ' ', '"', '$', '*', '<', '>', ':', '|', '?' };
        public static string GetProjectDatabaseName(string dbName)
        {
            // Spaces become underscores before RemoveCharacters runs. If ProjectName is null, the
            // null-conditional chain yields null, which interpolates as empty, so "assets" gives
            // "-assets".
            return $"{Config.ProjectName?.Replace(" ", "_").RemoveCharacters(IllegalCharacters)}-{dbName}";
        }
    }
}
