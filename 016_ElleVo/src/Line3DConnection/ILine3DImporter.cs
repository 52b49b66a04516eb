/*
 * Declares an asynchronous import that returns a sequence of 3D points for a string key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;

namespace ElleVo.Line3DConnection
{
    public interface ILine3DImporter
    {
        Task<IEnumerable<Point3D>> ImportFromFileAsync(string key);
    }
}
