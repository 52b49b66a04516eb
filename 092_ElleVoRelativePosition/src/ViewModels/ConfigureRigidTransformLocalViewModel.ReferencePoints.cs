using System;
using ElleVo.RelativePosition.Models;

namespace ElleVo.RelativePosition.ViewModels
{
    internal partial class ConfigureRigidTransformLocalViewModel
    {
        /// <summary>
        /// Adds a new reference pair to the working copy and shows it in the list.
        /// </summary>
        private void AddReferencePoint()
        {
            var config = new RigidTransformLocalReferenceConfig(Guid.NewGuid());
            Config.ReferencePoints.Add(config);
            ReferencePoints.Add(new RigidTransformLocalReferenceConfigViewModel(config));
        }

        /// <summary>
        /// Removes the reference pair from the working copy and from the list.
        /// </summary>
        private void RemoveReferencePoint(RigidTransformLocalReferenceConfigViewModel item)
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
