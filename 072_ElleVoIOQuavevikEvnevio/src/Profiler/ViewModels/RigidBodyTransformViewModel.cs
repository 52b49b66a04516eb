namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    using ElleVo.Common.Units;
    using ElleVo.Common.ViewModel;

    /// <summary>
    /// Edits a head's mounting offsets and rotations (see <see cref="RigidTransform"/>).
    /// </summary>
    public class RigidBodyTransformViewModel : ViewModelBase
    {
        private Length xOffset = Length.EmptyDistance;
        private Length yOffset = Length.EmptyDistance;
        private Length zOffset = Length.EmptyDistance;
        private Angle xRotation = Angle.Empty;
        private Angle yRotation = Angle.Empty;
        private Angle zRotation = Angle.Empty;

        public Length XOffset { get => xOffset; set { xOffset = value; RaisePropertyChanged(); } }

        public Length YOffset { get => yOffset; set { yOffset = value; RaisePropertyChanged(); } }

        public Length ZOffset { get => zOffset; set { zOffset = value; RaisePropertyChanged(); } }

        public Angle XRotation { get => xRotation; set { xRotation = value; RaisePropertyChanged(); } }

        public Angle YRotation { get => yRotation; set { yRotation = value; RaisePropertyChanged(); } }

        public Angle ZRotation { get => zRotation; set { zRotation = value; RaisePropertyChanged(); } }
    }
}
