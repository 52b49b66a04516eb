/*
 * Pairs a USBL observation record with its extension record so the two travel together.
 */
using ElleVo.DataArchive.DataModels;

namespace ElleVo.UsblCal.Models
{
    class UsblObsWithEx
    {
        public UsblObsWithEx(UsblObs obs, UsblObsEx ex)
        {
            Obs = obs;
            Ex = ex;
        }

        public UsblObs Obs { get; }
        public UsblObsEx Ex { get; }
    }
}
