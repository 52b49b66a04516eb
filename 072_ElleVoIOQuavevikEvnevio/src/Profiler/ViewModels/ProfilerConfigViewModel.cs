namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Common.Units;
    using ElleVo.Common.ViewModel;

    /// <summary>
    /// ProfilerConfigViewModel is the view model for <see cref="ProfilerConfigView" />.
    /// </summary>
    public class ProfilerConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfilerConfigViewModel"/> class.
        /// </summary>
        internal ProfilerConfigViewModel()
        {
            // Lists every slot number value for selection; nothing is selected until
            // SelectedSlotNumber is set.
            SlotNumbers = Common.Units.Enum<ElleVo.IO.QuavevikEvnevio.SlotNumber>.GetValues().Select(u => u.ToUnitViewModel());
        }

        /// <summary>
        /// Gets the slot numbers.
        /// </summary>
        /// <value>The slot numbers.</value>
        public IEnumerable<EnumUnitViewModel<ElleVo.IO.QuavevikEvnevio.SlotNumber>> SlotNumbers { get; }

        /// <summary>
        /// Gets or sets the selected slot number.
        /// </summary>
        /// <value>The selected slot number.</value>
        public EnumUnitViewModel<ElleVo.IO.QuavevikEvnevio.SlotNumber> SelectedSlotNumber { get; set; }

        public RigidBodyTransformViewModel RigidBodyTransformViewModel { get; set; }
        /// <summary>
        /// When true, the configured rigid transform replaces the one derived from the head
        /// position in each sentence.
        /// </summary>
        public bool OverrideRigidTransform { get; set; }

    }
}
