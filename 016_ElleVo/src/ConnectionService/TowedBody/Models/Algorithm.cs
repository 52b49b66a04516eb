/*
 * Enumerates the three algorithm choices available for a towed body.
 */
namespace ElleVo.ConnectionService.TowedBody.Models
{
    internal enum Algorithm
    {
        Direction,
        Follow,
        Chase
    }
}
