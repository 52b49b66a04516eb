/*
 * Four access levels in rising numeric order, from User at 0 to Admin at 3.
 */
namespace ElleVo.Common.Interfaces
{
    public enum AuthorizationLevel
    {
        User = 0, User1 = 1, User2 = 2, Admin = 3
    }
}
