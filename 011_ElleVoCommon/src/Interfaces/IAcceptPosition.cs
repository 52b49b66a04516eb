/*
 * An identified, named receiver of a geographic position and elevation, passed in with a name,
 * description and category. It reports whether it needs one point or several, and the showDialog
 * argument is passed along with each call.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Common.Interfaces
{
    public interface IAcceptPosition
    {
        Guid Id { get; }
        string Name { get; }
        string Description { get; }
        bool RequireMultiplePoints { get; }
        bool RequireSinglePoint { get; }
        Task AcceptPosition(string name, string description, string category, Geographic2D geographic2D, Length elevation, bool showDialog);
    }
}
