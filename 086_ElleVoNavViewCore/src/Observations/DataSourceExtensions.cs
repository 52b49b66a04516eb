/*
 * Casts obj to T when it is one and returns true; otherwise, null included, returns false with
 * default(T).
 */
namespace ElleVo.NavViewCore.Observations
{
    internal static class DataSourceExtensions
    {
        public static bool TryCast<T>(this object obj, out T result)
        {
            if (obj is T)
            {
                result = (T) obj;
                return true;
            }

            result = default(T);
            return false;
        }
    }
}
