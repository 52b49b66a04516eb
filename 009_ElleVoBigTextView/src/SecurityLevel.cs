/*
 * Numbers four access levels, from None at 0 up to Admin at 3.
 */
namespace ElleVo.BigTextView
{
    public enum SecurityLevel
    {
        None = 0,
        User = 1,
        Supervisor = 2,
        Admin = 3,
    }
}
