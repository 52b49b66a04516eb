/*
 * Lists and looks up rigid body data providers through a calculation provider, always offering the
 * None placeholder first, ahead of every calculation that implements IRigidBodyDataProvider.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations.RigidBody.Models
{
    public static class RigidBodyDataProviderExtensions
    {
        public static IEnumerable<IRigidBodyDataProvider> GetAllRigidBodyDataProviders(this ICalculationProvider calculationProvider)
        {
            yield return RigidBodyCalculation.None;
            foreach (var item in calculationProvider.Calculations.OfType<IRigidBodyDataProvider>())
            {
                yield return item;
            }
        }
        public static IRigidBodyDataProvider FindRigidBodyDataProvider(this ICalculationProvider calculationProvider, System.Guid id)
        {
            // Returns the first match, so Guid.Empty finds None ahead of any calculation with an
            // empty Id; an unknown id gives null.
            return calculationProvider.GetAllRigidBodyDataProviders().FirstOrDefault(i => i.Id == id);
        }
    }
}
