/*
 * Pairs a BaseObs-derived observation entity with a statistic option and a count. All three are
 * set once in the constructor and are read-only afterwards.
 */
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;

namespace ElleVo.DataArchive.DataAccess
{
    public class RollUpObservation< T > where T : BaseObs
    {
        public RollUpObservation( T obs, StatOption method, int count )
        {
            Obs = obs;
            Method = method;
            Count = count;
        }
        public StatOption Method { get; }
        public T Obs { get; }
        public int Count { get; }
    }
}
