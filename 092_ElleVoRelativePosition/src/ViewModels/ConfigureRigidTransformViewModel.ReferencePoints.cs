using System;
using ElleVo.RelativePosition.Models;

namespace ElleVo.RelativePosition.ViewModels
{
    internal partial class ConfigureRigidTransformViewModel
    {
        /// <summary>
        /// Adds a new reference pair to the working copy and shows it in the list.
        /// </summary>
        private void AddReferencePoint()
        {
            var config = new RigidTransformReferenceConfig(Guid.NewGuid());
            Config.ReferencePoints.Add(config);
            ReferencePoints.Add(new RigidTransformReferenceConfigViewModel(config));
        }

        /// <summary>
        /// Removes the reference pair from the working copy and from the list.
        /// </summary>
        private void RemoveReferencePoint(RigidTransformReferenceConfigViewModel item)
        {
            if (item == null)
            {
                return;
            }

            Config.ReferencePoints.Remove(item.Config);
            ReferencePoints.Remove(item);
        }
    }
}
